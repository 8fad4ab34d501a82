/*
 * List view over schema elements, indexable by position or, through the interface, by name. It
 * keeps the given list itself, so RemoveAt also changes the caller's list.
 */
using System.Collections;
using System.Collections.Generic;
using RentaRel.archITekt.Sdo.Api.DataSpaces;

namespace RentaRel.archITekt.Sdo.Core.Transformations.External
{
	public class SdoSchemaCollection<T> : ISdoSchemaCollection<T> where T : ISdoSchemaElement
	{
		private readonly List<T> _list;

		public SdoSchemaCollection(List<T> list)
		{
			_list = list;
		}


		public IEnumerator<T> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		public void RemoveAt(int index)
		{
			_list.RemoveAt(index);
		}

		public T this[int index] => _list[index];

		/// <summary>
		/// Uses an ordinal, case-sensitive match and returns the first hit, or default when none
		/// matches.
		/// </summary>
		T ISdoSchemaCollection<T>.this[string name] => _list.Find(itm => string.Equals(itm.Name, name));
	}
}

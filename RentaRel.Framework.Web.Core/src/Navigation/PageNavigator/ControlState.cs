/*
 * Wraps a Hashtable of control state entries keyed by string or by any object. It can also share a
 * table passed in by the caller, in which case changes show up in both.
 */
using System;
using System.Collections;

namespace RentaRel.Framework.Web.Core.Navigation.PageNavigator
{
	[Serializable]
	public class ControlState
	{
		private Hashtable stateEntries = new Hashtable();

		public ControlState(Hashtable a_hstState)
		{
			stateEntries = a_hstState;
		}

		public ControlState()
		{

		}

		public Hashtable State
		{
			get { return stateEntries; }
		}

		#region Methods

		/// <summary>
		/// Adding a string key twice is allowed only with an equal value, which is then ignored; a
		/// different value raises ArgumentException naming the key.
		/// </summary>
		public void AddStateItem(string a_strKey, object a_oValue)
		{
			if (stateEntries.ContainsKey(a_strKey))
			{
				if (!stateEntries[a_strKey].Equals(a_oValue))
				{
					throw new ArgumentException("Element został już dodany z inną wartością. Klucz w słowniku: '" + a_strKey + "'");
				}
			}
			else
			{
				stateEntries.Add(a_strKey, a_oValue);
			}
		}

		/// <summary>
		/// Goes straight to Hashtable.Add, which throws on any existing key, whether the value is
		/// equal or not.
		/// </summary>
		public void AddStateItem(object a_oKey, object a_oValue)
		{
			stateEntries.Add(a_oKey, a_oValue);
		}

		/// <summary>
		/// Pobiera element o podanym kluczu
		/// </summary>
		public object GetStateItem(string a_strKey)
		{
			return stateEntries[a_strKey];
		}

		/// <summary>
		/// Pobiera element o podanym kluczu
		/// </summary>
		public object GetStateItem(object a_oKey)
		{
			return stateEntries[a_oKey];
		}

		#endregion Methods
	}
}

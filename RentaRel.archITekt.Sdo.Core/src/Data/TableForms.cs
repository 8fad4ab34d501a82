/*
 * Builds a starter table form. It has one vertical and one horizontal key binding with sample
 * names from Lang, key values with ids 1 and 2, a vertical tree rooted at id 1, a horizontal tree
 * rooted at id 2 and an empty element list.
 */
using System.Collections.Generic;

namespace RentaRel.archITekt.Sdo.Core.Data
{
	public static class TableForms
	{
		public static TableFormData Empty()
		{
			return new TableFormData
			{
				VerticalKeys = new List<KeyBinding>
					{
						new KeyBinding
						{
							Name = Lang.TableFormSampleKey1
						}
					},
					HorizontalKeys = new List<KeyBinding>
					{
						new KeyBinding
						{
							Name = Lang.TableFormSampleKey2
						}
					},
					Keys = new List<KeyValue>
					{
						new KeyValue
						{
							Id = 1
						},
						new KeyValue
						{
							Id = 2
						}
					},
					VerticalTree = new List<KeyHierarchy>
					{
						new KeyHierarchy
						{
							// Tree ids match the Keys ids. Assigning the trees here stores them
							// straight away as JSON text through their setters.
							Id = 1,
						}
					},
					HorizontalTree = new List<KeyHierarchy>
					{
						new KeyHierarchy
						{
							Id = 2,
						}
					},
					Elements = new List<ElementData>()
			};
		}
	}
}

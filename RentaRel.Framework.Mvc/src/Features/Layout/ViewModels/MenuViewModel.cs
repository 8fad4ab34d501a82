/*
 * Top-level menu model that copies the given items into a list when constructed and can store an
 * orientation, which the one-argument constructor leaves null.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.Framework.Mvc.ViewModels;

namespace RentaRel.Framework.Mvc.Features.Layout.ViewModels
{
	public class MenuViewModel : ViewModel
	{
		public IEnumerable<MenuItemViewModel> Items { get; }
		public string Orientation { get; }

		public MenuViewModel(IEnumerable<MenuItemViewModel> items)
		{
			Items = items.ToList();
		}

		public MenuViewModel(IEnumerable<MenuItemViewModel> items, string orientation)
		{
			Items = items.ToList();
			Orientation = orientation;
		}
	}
}

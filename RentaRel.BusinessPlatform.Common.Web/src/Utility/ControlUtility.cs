/*
 * Collects the given control and all its descendants of type T, root first in depth-first
 * pre-order, by recursing through each Controls collection.
 */
using System.Collections.Generic;
using System.Web.UI;

namespace RentaRel.BusinessPlatform.Common.Web.Utility
{
	public static class ControlUtility
	{
		public static List<T> FindControls<T>(Control control) where T : class
		{
			var list = new List<T>();

			var typedControl = control as T;
			if (typedControl != null)
			{
				list.Add(typedControl);
			}

			foreach (Control innerControl in control.Controls)
			{
				list.AddRange(FindControls<T>(innerControl));
			}

			return list;
		}
	}
}

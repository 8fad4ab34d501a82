/*
 * Describes an element that belongs to a tab page and says whether it is displayed.
 */
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Context;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls {
	internal interface ITabElement {
		bool Display { get; }
		TabPage TabPage { get; set; }
	}
}

/*
 * Works out which menu definition applies to the current web request and turns it into either a
 * start page URL or a menu view model made of HTML anchors. CurrentMenuId is the shared entry
 * point: it takes the menu id from the query string, then the session, then the stored default.
 * GetStartPage and GetApplicationMenu both load the definition with that id through
 * IVersionServerContent. GetApplicationMenu walks the visible items recursively through
 * GetMenuItemViewModel, which renders each item as an anchor string according to its open mode.
 * Per-user state is kept in the ASP.NET session under the constant keys.
 */
using System;
using System.Linq;
using System.Text;
using RentaRel.Framework;
using System.Web;
using RentaRel.Framework.Formula;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Menu.Contracts;
using RentaRel.BusinessPlatform.Menu.DynamicValues;
using RentaRel.BusinessPlatform.Menu.Definitions;
using RentaRel.BusinessPlatform.Menu.Logic;
using RentaRel.Framework.Mvc.Features.Layout.ViewModels;
using RentaRel.Framework.Mvc.Security;
using RentaRel.BusinessPlatform.VersionServer.Integration;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Menu.Web
{
	/// <summary>
	/// Helper tha returns menu definition for the current user
	/// </summary>
	public class BusinessPlatformMenu : IBusinessPlatformMenu
	{
		#region Constants and Fields
		private const string CurrentMenuSessionKey = "CurrentMenuSessionKey";
        /// <summary>
        /// Serves both as the query-string name read by CurrentMenuId and as the parameter name
        /// that GetStartPage appends to the start page URL.
        /// </summary>
        private const string MenuId = "MenuId";
		private const string OrientationKey = "IsV";

		/// <summary>
		/// Stands in for a loaded definition when there is no current menu id, so GetStartPage
		/// still has an object to query.
		/// </summary>
		private static readonly MenuDefinition Sm_emptyMenu = new MenuDefinition();

		/// <summary>
		/// Looked up again on each access; it is null when DefaultMenu.Get returns null.
		/// </summary>
		private static Guid? DefaultMenuId
		{
			get
			{
				var menu = DefaultMenu.Get();
				return menu?.Id;
			}
		}

		public Guid? CurrentMenuId
		{
			get
			{
				
					// if we have a current menu id return it
					// needed for the first time the site is loaded to take the menu
                    var id = System.Web.HttpContext.Current.Request.QueryString[MenuId];
			        // A parsable MenuId query value wins over everything, including design mode.
			        // It is copied to the session so that later requests without it keep the same
			        // menu, and the stored orientation is cleared at the same time. An unparsable
			        // value is ignored.
			        if ( id != null && Guid.TryParse(id, out var homePageMenuIdGuid) )
			        {
                        System.Web.HttpContext.Current.Session[OrientationKey] = null;
                        System.Web.HttpContext.Current.Session[CurrentMenuSessionKey] = homePageMenuIdGuid;
						return homePageMenuIdGuid;
					}

				if (VersionServerContextWebManager.IsDesignMode(System.Web.HttpContext.Current.Session))
				{
					// the context is not set yet
					// we force this to return null
					// default will be taken in page designer database service
					return null;
				}

					 
					// try to get the value from session ---- do this before default start page
					// otherwise we check database page every time to see if we have new default
			        if (!(System.Web.HttpContext.Current.Session[CurrentMenuSessionKey] is Guid currentMenuIdGuid))
			        {
                        // The default is not written to the session, so it is looked up again on
                        // every call until a menu is selected.
                        return DefaultMenuId;
			        }

			        return currentMenuIdGuid;
			    }
		}

		#endregion

		#region Implementation IBusinessPlatformStartPage

		/// <summary>
		/// Gets the start page to forward to for the current user
		/// </summary>
		public string GetStartPage(VersionId menuId)
		{
			// has to be explicit because of controllers not PageBase derived overriding GetStartPageMethod
			var currentMenuId = CurrentMenuId;
			// Read before menuId is written to the session below, so the start page comes from the
			// menu that was current when the call began, not from menuId.
			var systemStart = currentMenuId.HasValue
										? ObjectBuilder.GetInstance<IVersionServerContent>().GetValidContent<MenuDefinition>(currentMenuId.Value)
										: Sm_emptyMenu;

			// Fallback order: the retriever's page, then DefaultStartPage, then an empty string.
			var startPage = systemStart.StartPageRetriever?.GetStartPage()?.GetUrl();
			if (startPage == null)
			{
					startPage = systemStart.DefaultStartPage?.GetUrl() ?? string.Empty;
			}
			//if user selected another menu from the [top left selector
			if (!VersionId.IsNullOrEmpty(menuId))
			{
                // set session to show this menu for the next user selected page
                System.Web.HttpContext.Current.Session[CurrentMenuSessionKey] = menuId.Id;
				// add current menu id to url
				// until we refresh we will take session value
				startPage = $"{startPage}{(startPage.IndexOf("?", StringComparison.InvariantCultureIgnoreCase) > -1 ? "&" : "?")}{MenuId}={menuId.Id}";
			}
			
			// Example: start page "/home?x=1" and menu id G give "/home?x=1&MenuId=G". An empty
			// start page with a menu id gives "?MenuId=G", which is not empty, so the welcome link
			// is used only when no menuId is passed and no start page was found.
			if (!string.IsNullOrEmpty(startPage))
			{
				return startPage;
			}

			return ObjectBuilder.GetInstance<IAddressBuilder<WelcomeNavigationData>>().GenerateLink(new WelcomeNavigationData());
		}


		#endregion

		#region Implementation IMenuViewModelProvider

		public MenuViewModel GetApplicationMenu()
		{
			var menuId = CurrentMenuId;

			if ( !menuId.HasValue )
			{
				// No current menu, which includes design mode, yields an empty item list.
				return new MenuViewModel(new List<MenuItemViewModel>());
			}
			var menuDefinition = ObjectBuilder.GetInstance<IVersionServerContent>().GetValidContent<MenuDefinition>(menuId.Value);
		    menuDefinition.Check(new archITekt.Core.Integrity.IntegrityContext());

			// Top-level items are evaluated with a MenuContext that carries the whole definition,
			// while nested items get a FormulaValueContext holding only their own configuration.
			// The orientation is passed as the lowercase name of the enum value.
			return new MenuViewModel(menuDefinition.Items.Select(item => new { item, Context = new MenuContext(item.Configuration, menuDefinition) })
								  .Where(item => item.item.IsVisible.GetValue(item.Context))
								  .Select(item => GetMenuItemViewModel(item.item, item.Context)), menuDefinition.Orientation.ToString().ToLower());
		}

		/// <summary>
		/// Hidden children are filtered out before recursing, so a hidden item's whole subtree is
		/// dropped.
		/// </summary>
		private static MenuItemViewModel GetMenuItemViewModel(MenuItemDefinition menuItemDefinition, IDynamicValueContext formulaValueContext)
		{
			var sbUrl = new StringBuilder();
			var roles = new List<string>();
			var subMenuItems = new List<MenuItemViewModel>();

			if (menuItemDefinition.IsVisible is RoleBasedDynamicValue roleBasedDynamicValue) // we need the roles even if the menu navigation is hidden
			{
				roles.AddRange(roleBasedDynamicValue.Roles);
			}

			subMenuItems.AddRange(menuItemDefinition.Items
				.Select(item => new { item, Context = new FormulaValueContext(item.Configuration) })
				.Where(item => item.item.IsVisible.GetValue(item.Context))
				.Select(item => GetMenuItemViewModel(item.item, item.Context)));

			var tooltipValue = DynamicValue.GetValueOrDefault(menuItemDefinition.Tooltip, formulaValueContext, string.Empty);
			if (!string.IsNullOrEmpty(tooltipValue))
			{
				tooltipValue = HttpUtility.HtmlEncode(tooltipValue);
				// The leading space lets the alt/title pair be spliced directly after the href
				// attribute.
				tooltipValue = " alt='" + tooltipValue + "' title='" + tooltipValue + "'";
			}

			// Example: Width 120 gives style='width:120px', while zero or a negative width gives
			// no style at all.
			var styleStr = menuItemDefinition.Width > 0 ? $"style='width:{menuItemDefinition.Width}px'" : string.Empty;
			var title = HttpUtility.HtmlEncode(DynamicValue.GetValueOrDefault(menuItemDefinition.Text, formulaValueContext, string.Empty));
			// A Url item with no UrlData, or any non-JavaScript item, gets "javascript:" as its
			// URL; GetUrl may also return null for an empty URL.
			var dataUriStr = menuItemDefinition.Mode == MenuItemMode.Url && menuItemDefinition.UrlData != null
								 ? GetUrl(menuItemDefinition.UrlData)
								 : (menuItemDefinition.Mode == MenuItemMode.JavaScript ? "javascript:" + menuItemDefinition.JavascriptCommand : "javascript:");

			// The icon's alt text reuses the title, which is already encoded.
			var iconImageStr = menuItemDefinition.LeftImageId.HasValue ? "<img class=\"a-menu-icon\" src=\"" + WebUtility.GetVirtualPathForImageId(menuItemDefinition.LeftImageId.Value) + "\" alt=\"" + title + "\"/>" : string.Empty;
			switch (menuItemDefinition.UrlOpenMode)
			{
				// Url items get their link plus a breadcrumb reset. Other modes ignore dataUriStr
				// and run the encoded JavascriptCommand on click.
				case MenuOpenMode.OpenInIFrame:
					sbUrl.Append(
						menuItemDefinition.Mode == MenuItemMode.Url
							? "<a href='" + dataUriStr + "'" + tooltipValue + " onclick='MainMenu.ClearBreadcrumbs()' class='k-link' " + styleStr + ">" + iconImageStr + title + "</a>"
							: "<a href='javascript:'" + tooltipValue + " onclick='" + HttpUtility.HtmlEncode(menuItemDefinition.JavascriptCommand) + "' class='k-link' " + styleStr + ">" + iconImageStr + title + "</a>");
					break;
				case MenuOpenMode.JQueryDialog:
					{
						// The helper receives the computed URL and the item's context and returns
						// the script that is placed in onclick.
						var urlEncoded = PopupHelper.GetShowIframeScript(menuItemDefinition, dataUriStr, null, formulaValueContext, true);
						sbUrl.Append($"<a href='javascript:'{tooltipValue} onclick='javascript:{urlEncoded}' class='k-link' {styleStr}>{iconImageStr}{title}</a>");
					}
					break;
				case MenuOpenMode.ReloadPage:
					sbUrl.Append($"<a href='javascript:'{tooltipValue} onclick='javascript:MainMenu.ReloadPage();' class='k-link' {styleStr}>{iconImageStr}{title}</a>");
					break;
				case MenuOpenMode.NewTab:
					sbUrl.Append($"<a target='_blank' href='{dataUriStr}'{tooltipValue} class='k-link' {styleStr}>{iconImageStr}{title}</a>");
					break;
				case MenuOpenMode.NewWindow:
					// The whole window.open script is HTML-encoded because its single quotes would
					// otherwise end the single-quoted onclick attribute.
					sbUrl.Append($"<a href='javascript:'{tooltipValue} class='k-link' onclick='{HttpUtility.HtmlEncode("javascript:window.open('" + dataUriStr + "', 'newwindow', 'width=500,height=500'); return false;")}' {styleStr}>{iconImageStr}{title}</a>");
					break;
				default:
					// An unrecognized open mode still renders an anchor and passes the mode's name
					// to MainMenu.Unsupported.
					sbUrl.Append($"<a href='javascript:'{tooltipValue} onclick='javascript:MainMenu.Unsupported('{menuItemDefinition.UrlOpenMode}')' class='k-link' {styleStr}>{iconImageStr}{title}</a>");
					break;
			}

			// The anchor markup becomes the item's content, and the visible children and collected
			// roles are attached through the fluent calls.
			var menuItemVm = new MenuItemViewModel(sbUrl.ToString()).Items(subMenuItems).RequiredRoles<MenuItemViewModel>(roles);
			return menuItemVm;
		}

		#endregion

		/// <summary>
		/// A null or empty URL becomes null rather than an encrypted empty string; anything else
		/// goes through UrlEncryptor.
		/// </summary>
		static string GetUrl(IUrlData a_urlData)
		{
			var result = a_urlData.GetUrl();
			return string.IsNullOrEmpty(result) ? null : UrlEncryptor.EncryptUrl(result);
		}


		#region Menu context

		/// <summary>
		/// Formula context for top-level items; when no expression is given, it can build a value
		/// expression from the menu definition itself.
		/// </summary>
		private class MenuContext : IFormulaValueContext
		{
			/// <summary>
			/// Always the default value, so no dynamic context is supplied.
			/// </summary>
			public DynamicContext DynamicContext => default;

			public FormulaConfiguration Configuration { get; }

			private MenuDefinition Definition { get; }

			public MenuContext(FormulaConfiguration a_configuration, MenuDefinition a_definition)
			{
				Configuration = a_configuration;
				Definition = a_definition;
			}

			public VTS2.Base.Expression.ExpressionGroupRunner FillValueExpressionData(VTS2.Base.Expression.ValueExpression a_ve)
			{
				// A null expression is replaced by one created from the menu definition before the
				// group runner is built.
				if (a_ve == null)
				{
					a_ve = Definition.CreateValueExpression();
				}
				return a_ve.ExprGroup.CreateGroupRunner(null);
			}

			public VTS2.Base.Expression.ValueExpressionRunner FillExpressionGroupRunnerData(VTS2.Base.Expression.ValueExpression a_ve, VTS2.Base.Expression.ExpressionGroupRunner a_egr)
			{
				return a_ve.CreateRunner(a_egr);
			}
		}

		#endregion
	}
}

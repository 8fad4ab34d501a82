/*
 * Backs the attribute designer: Page_Load can render the attribute list as a bare HTML fragment,
 * and static page methods save and load layouts, list attribute names and look up localized
 * strings. Each page method first sets the thread principal, wraps service calls in a scoped data
 * context, and rethrows any failure as a plain Exception carrying only "Designer Error: " plus the
 * original message. Services are resolved through ObjectBuilder on every access.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Permissions;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Attribute.ServiceLayer.Interfaces;
using Attribute.ServiceLayer.Utils;
using Attribute.ServiceLayer.Utils.Designer;
using Attribute.Web.Controls;
using RentaRel.Framework;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.Data;
using RentaRel.Identity.Provider.WebControls.Attribute;
using RentaRel.Identity.Provider.WebControls.Attribute.AttributeConfiguration;
using System.Threading;
using System.Resources;
using RentaRel.Identity.Provider.WebUI.Resources;

namespace Attribute.Web.Pages
{
	public class DesignerServiceMock : Page
	{
		protected HtmlForm form1;

		/// <summary>
		/// Runs on page load.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		[PrincipalPermissionAttribute(SecurityAction.Demand, Authenticated = true)]
		protected void Page_Load(object sender, EventArgs e)
		{
			// Any other What value leaves the page to render normally; ObjectType below must parse
			// as a Guid or the constructor throws.
			if (Request.QueryString["What"] == "AttributesList")
			{
				IAttributeControl l_table = new AttributesList()
												{
													ObjectType = new Guid(Request.QueryString["ObjectType"]), 
													IsSaveButtonVisible = false,
												};
				l_table.Initialize();
				HtmlForm l_form = new HtmlForm();
				l_form.Controls.Add(l_table as Control);
				// A fresh Page and HtmlForm host the control so it renders on its own, apart from
				// this page's control tree.
				Page l_page = new Page();
				l_page.Controls.Add(l_form);
				MemoryStream l_ms = new MemoryStream();
				using (TextWriter l_tw = new StreamWriter(l_ms, Encoding.UTF8))
				{
					// With preserveForm false, the executed page does not receive this request's
					// form and query collections.
					Server.Execute(l_page, l_tw, false);
				}

				// The writer's disposal has flushed the UTF-8 bytes into the stream, and ToArray
				// still works after the stream is closed.
				string l_tempText = Encoding.UTF8.GetString(l_ms.ToArray());

				// Strips the hidden __VIEWSTATE input of the throwaway page; quoted attribute
				// values are matched whole, so a '>' inside quotes does not end the match.
				Regex viewStateRegex = new Regex("<input type=\\\"hidden\\\" name=\\\"__VIEWSTATE\\\"(\"[^\"]*\"|'[^']*'|[^'\">])*>");
				l_tempText = viewStateRegex.Replace(l_tempText, "");

				// Closing the response right after the flush keeps this page's own markup from
				// following the fragment.
				Response.Write(l_tempText);
				Response.Flush();
				Response.Close();
			}
		}

		/// <summary>
		/// Saves the state.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="serializedLayout">The serialized layout.</param>
		[WebMethod]
		public static void SaveState(Guid type, string serializedLayout)
		{
			AuthorizeCurrentAjaxDerivedThread();
			try
			{
				// A null or empty layout string makes no service call, so the stored layout stays
				// as it was.
				if (!String.IsNullOrEmpty(serializedLayout))
				{
					using (SimpleDataContextManager.CreateScoped())
					{
						// A malformed layout string fails during deserialization and reaches the
						// client as a Designer Error.
						AttributeServices.UpdateAttributesLayout(type, Serializer.Deserialize<Layout>(serializedLayout));
					}
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Designer Error: " + ex.Message);
			}
		}

		/// <summary>
		/// Gets all attributes for type.
		/// </summary>
		/// <param name="type">The type of object.</param>
		/// <returns>List of attribute templates.</returns>
		[WebMethod]
		public static IList<AttributeInfo> GetAttributes(Guid type)
		{
			AuthorizeCurrentAjaxDerivedThread();
			try
			{
				using (SimpleDataContextManager.CreateScoped())
				{
					int LCount;
					// Every filter argument is null and LCount is not used; only each attribute's
					// Name is copied out.
					var AttrList = AttributeConfigurationServices.GetAttributes(type, null, null, null, null, null, out LCount);
					IList<AttributeInfo> l_atributes = new List<AttributeInfo>();
					foreach (var l_attribute in AttrList)
					{
						l_atributes.Add(new AttributeInfo()
						{
							Name = l_attribute.Name,
						});
					}
					return l_atributes;
				} 
			}
			catch (Exception ex)
			{
				throw new Exception("Designer Error: " + ex.Message);
			}
		}

		/// <summary>
		/// Gets the layout.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns></returns>
		[WebMethod]
		public static Layout GetLayout(Guid type)
		{
			AuthorizeCurrentAjaxDerivedThread();
			try
			{
				using (SimpleDataContextManager.CreateScoped())
				{
					var l_layout = AttributeServices.GetAttributesLayout(type);
					// With no stored layout the client gets null; otherwise the stored Body string
					// is parsed back into a Layout.
					return l_layout != null ? Serializer.Deserialize<Layout>(l_layout.Body) : null;
				} 
			}
			catch (Exception ex)
			{
				throw new Exception("Designer Error: " + ex.Message);
			}
		}

		/// <summary>
		/// Gets the localized message.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <returns></returns>
		[WebMethod]
		public static string GetLocalizedMessage(string message)
		{
			AuthorizeCurrentAjaxDerivedThread();
			try
			{
				// Uses the message as a resource key for the current UI culture; an unknown key
				// returns null.
				ResourceManager l_rm = new ResourceManager(typeof(UserIntegrationWeb));
				return l_rm.GetString(message);
			}
			catch (Exception ex)
			{
				throw new Exception("Designer Error: " + ex.Message);
			}
		}

		private static IAttributeConfigurationServices AttributeConfigurationServices
		{
			get { return ObjectBuilder.GetInstance<IAttributeConfigurationServices>(); }
		}

		private static IAttributeServices AttributeServices
		{
			get { return ObjectBuilder.GetInstance<IAttributeServices>(); }
		}

		private static void AuthorizeCurrentAjaxDerivedThread()
		{
			// Principal-based permission checks made later on this thread then see the framework's
			// current user.
			Thread.CurrentPrincipal = AuthorizationProviderFactory.CurrentUser;
		}
	}
}

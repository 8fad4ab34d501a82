/*
 * Attaches client-side JavaScript from CustomEvent lists to ASP.NET controls, with the overload
 * chosen by the static type of the control. Most overloads append each event's script to the HTML
 * attribute named by its ActionName. Because they append, handler text already on the control is
 * kept and the new code follows it. The CheckBox and Panel overloads instead register startup
 * scripts through ClientScriptProxy, which assign handlers in the browser by finding the element
 * by ClientID. The list overloads only pass each element on to a single-control overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RentaRel.BusinessPlatform.Guts.CustomEventsFramework;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
	/// <summary>
	/// Zawiera metody rejestracji zdarzeń dla kontrolek
	/// </summary>
	public static class CustomEventsUtility
	{
		/// <summary>
		/// Rejestruje zdarzenia dla kontrolek HtmlControl
		/// </summary>
		/// <param name="webControl">Kontrolka</param>
		/// <param name="eventsList">Zdarzenia do zarejestrowania</param>
		public static void RegisterCustomEvents(System.Web.UI.HtmlControls.HtmlControl webControl, System.Collections.Generic.List<CustomEvent> eventsList)
		{
			// Null input returns silently, with no error.
			if (eventsList == null || webControl == null)
				return;

			// A missing attribute reads as null, so the first += yields just the script; calling
			// again with the same events appends the script a second time.
			foreach (CustomEvent customEvent in eventsList)
				webControl.Attributes[customEvent.JavaScriptControlEvent.ActionName] +=
					customEvent.JavaScript;
		}

		/// <summary>
		/// Rejestruje zdarzenia dla kontrolek WebControl
		/// </summary>
		/// <param name="webControl">Kontrolka</param>
		/// <param name="eventsList">Zdarzenia do zarejestrowania</param>
		public static void RegisterCustomEvents(System.Web.UI.WebControls.WebControl webControl, List<CustomEvent> eventsList)
		{
			if (eventsList == null || webControl == null)
				return;

			//Część javascriptu już zdefiniowanego w kodzie zachowujemy
			foreach (CustomEvent customEvent in eventsList
				.Select(oCustomEvent => new { oCustomEvent, Event = webControl.Attributes[oCustomEvent.JavaScriptControlEvent.ActionName] })
				.Where(a => a.Event?.Contains(a.oCustomEvent.JavaScript) != true)
				.Select(a => a.oCustomEvent))
			{
				webControl.Attributes[customEvent.JavaScriptControlEvent.ActionName] += customEvent.JavaScript;
			}
		}

		/// <summary>Rejestruje zdarzenia dla kontrolek CheckBox</summary>
		/// <param name="webControl">Kontrolka</param>
		/// <param name="eventsList">Zdarzenia do zarejestrowania</param>
		public static void RegisterCustomEvents(System.Web.UI.WebControls.CheckBox webControl, List<CustomEvent> eventsList)
		{
			if (eventsList == null || webControl == null)
				return;

			foreach (CustomEvent customEvent in eventsList)
			{
				// For onfocus a startup script sets the element's onfocus handler by ClientID, and
				// the same script is also appended to the onclick attribute. Every other action
				// goes straight into its attribute.
				if (customEvent.JavaScriptControlEvent.ActionName == "onfocus")
				{
					// The cb && guard skips the assignment when no element with that id is on the
					// page.
					var javaScript = "var cb = document.getElementById('" + webControl.ClientID + "'); " +
									"cb && (cb.onfocus=function(){ " + customEvent.JavaScript + " });";
					ClientScriptProxy.Current.RegisterStartupScript(webControl, webControl.GetType(), "OnFocus_" + webControl.ClientID, javaScript, true);
					webControl.Attributes["onclick"] += customEvent.JavaScript;
				}
				else
					webControl.Attributes[customEvent.JavaScriptControlEvent.ActionName] += customEvent.JavaScript;

			}
		}

		/// <summary>
		/// Rejestruje zdarzenia dla elementów kolekcji kontrolek
		/// </summary>
		/// <param name="collection">Kolekcja kontrolek</param>
		/// <param name="events">Zdarzenia do zarejestrowania</param>
		public static void RegisterCustomEvents(System.Web.UI.WebControls.ListItemCollection collection, List<CustomEvent> events)
		{
			// Each item is cast to ListItem and gets every event appended; there is no null guard
			// on this path.
			foreach (object item in collection)
				RegisterCustomEvents((System.Web.UI.WebControls.ListItem)item, events);
		}

		private static void RegisterCustomEvents(System.Web.UI.WebControls.ListItem item, IEnumerable<CustomEvent> events)
		{
			foreach (CustomEvent customEvent in events)
				item.Attributes[customEvent.JavaScriptControlEvent.ActionName] +=
					customEvent.JavaScript;
		}

		/// <summary>
		/// Rejestruje zdarzenia dla listy kontrolek
		/// </summary>
		/// <param name="webControls">Lista kontrolek</param>
		/// <param name="eventsList">Zdarzenia do zarejestrowania</param>
		public static void RegisterCustomEvents(List<System.Web.UI.WebControls.WebControl> webControls, List<CustomEvent> eventsList)
		{
			// Each element has static type WebControl, so it always goes through the WebControl
			// overload with its duplicate check, even if it is a CheckBox or Panel.
			webControls.ForEach(x => RegisterCustomEvents(x, eventsList));
		}

		/// <summary>Rejestruje zdarzenia dla kontrolek Panel - użycie workaround z wykorzystaniem ScriptManager</summary>
		/// <param name="control">kontrolka</param>
		/// <param name="eventsList">eventylisty</param>
		public static void RegisterCustomEvents(System.Web.UI.WebControls.Panel control, List<CustomEvent> eventsList)
		{
			// Null input returns silently.
			if (control == null || eventsList == null)
				return;

			var script = new StringBuilder();

			foreach (CustomEvent customEvent in eventsList)
			{
				// For ClientID "p1" and ActionName "onclick" this writes if
				// (document.getElementById('p1')) { document.getElementById('p1').onclick =
				// function(){ ... }; }. The doubled braces in the format string produce a single
				// literal brace.
				script.AppendFormat("if (document.getElementById('{0}')) {{\n document.getElementById('{0}').{1} = function()",
									control.ClientID,
									customEvent.JavaScriptControlEvent.ActionName);
				script.AppendLine("{");
				script.AppendLine(customEvent.JavaScript);
				script.AppendLine("}; }");
			}

			// All events for the panel go into one startup script, keyed by "RelationChange_" plus
			// the ClientID.
			ClientScriptProxy.Current.RegisterStartupScript(control, control.GetType(),
				"RelationChange_" + control.ClientID, script.ToString(), true);
		}
	}


}

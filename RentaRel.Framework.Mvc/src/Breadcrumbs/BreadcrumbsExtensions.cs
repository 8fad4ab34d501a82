/*
 * Fluent helpers that mark rendered elements with breadcrumb data attributes. Kendo grid command
 * and toolbar builders, Kendo buttons, raw attribute dictionaries and already generated HTML
 * strings each get their own overloads. Every marker attribute carries the same value, "pending".
 * For HTML strings the attribute is spliced into the first opening tag found. The Back button
 * instead wires a click handler that calls Mvc.Web.Breadcrumbs.manager.navigateBack in the
 * browser. The post-parameters block writes a hidden div around whatever Razor renders between its
 * start and its disposal.
 */
using Kendo.Mvc.UI;
using Kendo.Mvc.UI.Fluent;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using RentaRel.Framework.Mvc.Common;
using RentaRel.Framework.Mvc.Helpers;
using RentaRel.Framework.Mvc.Resources;
using System.Text.RegularExpressions;

namespace RentaRel.Framework.Mvc.Breadcrumbs
{
	/// <summary>
	/// Extension methods on different HTML objects, allowing showing breadcrumb for the generated
	/// link and managing the browser history.
	/// </summary>
	public static class BreadcrumbsExtensions
	{
		/// <summary>
		/// Attribute names as they appear in the rendered HTML; each helper below writes one of
		/// them.
		/// </summary>
		private const string AttributeDataBreadcrumbAdd = "data-breadcrumb-add";
		private const string AttributeDataBreadcrumbPreserveState = "data-breadcrumb-preserve-state";
		private const string AttributeDataBreadcrumbClear = "data-breadcrumb-clear";
		private const string AttributeDataBreadcrumbPostParameters = "data-breadcrumb-post-parameters";

		/// <summary>
		/// Shared value for every marker attribute; the helpers never write any other value.
		/// </summary>
		private const string AttributeValueInitializationPending = "pending";

		public static GridCustomActionCommandBuilder<T> AddBreadcrumbIf<T>(this GridCustomActionCommandBuilder<T> @this, bool condition)
			where T : class
		{
			// A false condition hands back the same builder untouched, so the call can sit inside
			// a fluent chain without breaking it.
			if (!condition)
			{
				return @this;
			}
			return @this.AddBreadcrumb();
		}

		public static GridCustomActionCommandBuilder<T> AddBreadcrumb<T>(this GridCustomActionCommandBuilder<T> @this)
			where T : class
		{
			return @this.HtmlAttributes(new Dictionary<string, object>
			{
				{ AttributeDataBreadcrumbAdd, AttributeValueInitializationPending }
			});
		}

		public static GridToolBarCustomCommandBuilder<T> AddBreadcrumbIf<T>(this GridToolBarCustomCommandBuilder<T> @this, bool condition)
			where T : class
		{
			if (!condition)
			{
				return @this;
			}
			return @this.AddBreadcrumb();
		}

		public static GridToolBarCustomCommandBuilder<T> AddBreadcrumb<T>(this GridToolBarCustomCommandBuilder<T> @this)
			where T : class
		{
			return @this.HtmlAttributes(new Dictionary<string, object>
			{
				{ AttributeDataBreadcrumbAdd, AttributeValueInitializationPending }
			});
		}

		public static ButtonBuilder AddBreadcrumb(this ButtonBuilder buttonBuilder)
		{
			return buttonBuilder.AddHtmlAttribute(AttributeDataBreadcrumbAdd, AttributeValueInitializationPending);
		}

		public static ButtonBuilder AddBreadcrumbIf(this ButtonBuilder buttonBuilder, bool condition)
		{
			if (!condition)
			{
				return buttonBuilder;
			}
			return buttonBuilder.AddBreadcrumb();
		}

		public static ButtonBuilder PreserveState(this ButtonBuilder buttonBuilder)
		{
			// Same attribute and value as the grid toolbar overload below, applied through the
			// generic Kendo attribute helper.
			return buttonBuilder.AddHtmlAttribute<Button, ButtonBuilder>(AttributeDataBreadcrumbPreserveState, AttributeValueInitializationPending);
		}

		public static GridToolBarCustomCommandBuilder<T> PreserveState<T>(this GridToolBarCustomCommandBuilder<T> buttonBuilder) where T : class
		{
			return buttonBuilder.HtmlAttributes(new Dictionary<string, object>
			{
				{ AttributeDataBreadcrumbPreserveState, AttributeValueInitializationPending }
			});
		}

		public static ButtonBuilder BreadcrumbBack(this ButtonBuilder buttonBuilder, string name)
		{
			// Builds a complete Back button: the given name, a left chevron icon, the localized
			// Back text, a client click handler and the "button" CSS class merged into existing
			// attributes.
			return buttonBuilder
				.Name(name)
				.Icon("arrow-chevron-left")
				.Content(Lang.Back)
				.Events(ev => ev.Click(@"function() { Mvc.Web.Breadcrumbs.manager.navigateBack(); }"))
				.MergeHtmlAttributes(new {@class = "button"});
		}

		#region Html inludes (cshtml)

		/// <summary>
		/// Add breadcrumb clear attribute.
		/// Use this attribute when you want to clear history.
		/// </summary>
		/// <param name="attributes">Target attributes</param>
		/// <returns>Target attributes</returns>
		public static IDictionary<string, object> AddBreadcrumbClearAttribute(this IDictionary<string, object> attributes)
		{
			// Indexer assignment rather than Add, so calling this twice, or on a dictionary that
			// already has the key, overwrites the entry instead of throwing.
			attributes[AttributeDataBreadcrumbClear] = AttributeValueInitializationPending;
			return attributes;
		}

		/// <summary>
		/// Add breadcrumb attribute.
		/// Breadcrumb will be added to history.
		/// </summary>
		/// <param name="attributes">Target attributes</param>
		/// <returns>Target attributes</returns>
		public static IDictionary<string, object> AddBreadcrumbAttribute(this IDictionary<string, object> attributes)
		{
			attributes[AttributeDataBreadcrumbAdd] = AttributeValueInitializationPending;
			return attributes;
		}

		/// <summary>
		/// Add breadcrumb to the generated link.
		/// Breadcrumb will be added to history.
		/// </summary>
		/// <param name="str">Target link</param>
		/// <returns>Target link</returns>
		public static MvcHtmlString AddBreadcrumb(this MvcHtmlString str)
		{
			return InsertAttributeToFirstTag(str, AttributeDataBreadcrumbAdd, AttributeValueInitializationPending);
		}

		/// <summary>
		/// Add breadcrumb clear to the generated link.
		/// Use it if you want to clear history after the link action.
		/// </summary>
		/// <param name="str">Generated link</param>
		/// <returns>Link with the breadcrumb clear action</returns>
		public static MvcHtmlString AddBreadcrumbClear(this MvcHtmlString str)
		{
			return InsertAttributeToFirstTag(str, AttributeDataBreadcrumbClear, AttributeValueInitializationPending);
		}

		/// <summary>
		/// Writes the opening div at once and returns a disposable that writes the closing tag. Use
		/// it in a using block so the content rendered in between lands inside the hidden div.
		/// Disposing it twice writes two closing tags.
		/// </summary>
		public static IDisposable BeginBreadcrumbsBackPostParameters(this HtmlHelper html)
		{
			var tag = new TagBuilder("div");
			tag.AddCssClass("hidden");
			// The attribute is present with an empty value, unlike the "pending" markers above.
			tag.Attributes.Add(AttributeDataBreadcrumbPostParameters, "");

			html.ViewContext.Writer.WriteLine(tag.ToString(TagRenderMode.StartTag));

			return new ActionOnDisposeWrapper(() => html.ViewContext.Writer.WriteLine(tag.ToString(TagRenderMode.EndTag)));
		}

		#endregion

		/// <summary>
		/// Matches "&lt;" followed by word characters, i.e. the first opening tag name; a closing
		/// tag such as "&lt;/a&gt;" does not match because "/" is not a word character.
		/// </summary>
		private static readonly Regex HtmlTagStartRegex = new Regex("<\\w+", RegexOptions.Compiled);

		private static MvcHtmlString InsertAttributeToFirstTag(MvcHtmlString str, string name, string value)
		{
			var html = str.ToHtmlString();
			var match = HtmlTagStartRegex.Match(html);
			// Input with no opening tag, such as plain text or an empty string, is returned
			// unchanged.
			if (!match.Success)
			{
				return str;
			}
			// Inserts right after the tag name. Example: "<a href=\"/x\">Go</a>" matches "<a" at
			// index 0, length 2, so the position is 2 and the result is "<a
			// data-breadcrumb-add=\"pending\" href=\"/x\">Go</a>".
			var insertAttributePosition = match.Index + match.Length;
			return new MvcHtmlString(html.Substring(0, insertAttributePosition) + " " + name + "=\"" + value + "\"" +
															 html.Substring(insertAttributePosition));
		}
	}
}

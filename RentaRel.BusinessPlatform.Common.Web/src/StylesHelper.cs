/*
 * Rewrites a WebControl's CSS classes using configured styles for its type. Each class name that
 * matches a configured style name is replaced by that style's value, and names that do not match
 * are kept. An optional default class string from DefaultStyles is put first. Styles come from
 * ObjectBuilder's ICssStyleConfiguration and are cached per type in a concurrent dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Configuration;
using RentaRel.BusinessPlatform.Common.Configuration.CssStyle;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Common.Web
{
	public static class StylesHelper
	{
		#region Enums
		public enum DefaultClasses
		{
			Unset,
			Button,
			DialogButton,
			Portlet,
			PortletTitle,
			PortletBody,
			PortletFlow,
			Label,
			FormGroup,
			Disabled,
			ReadOnly,
			GroupForm,
			CorrectField,
			Row,
			ListControl,
			DEF = Unset,
			None = Unset,
			Default = Unset,
			FLOW_LAYOUT = PortletFlow,
			FORM_GROUP = FormGroup,
			GROUP_FORM = GroupForm,
			CONTAINER_CORECT_FIELD = CorrectField
		}
		#endregion

		#region StaticVariables
		/// <summary>
		/// Unset and its aliases have no entry, so GetStyleFor(Unset) throws KeyNotFoundException;
		/// the alias members share the values of the entries they name.
		/// </summary>
		private static readonly Dictionary<DefaultClasses, string> DefaultStyles = new Dictionary<DefaultClasses, string>
		{
			{ DefaultClasses.Button, "k-button k-button-solid-base k-button-sm k-rounded-md" },
			{ DefaultClasses.DialogButton, "k-button k-button-solid-base k-button-sm k-rounded-md" },
			{ DefaultClasses.Portlet, "portlet" },
			{ DefaultClasses.PortletFlow, "portlet a-flowLayoutPanel" },
			{ DefaultClasses.PortletTitle, "portlet-title" },
			{ DefaultClasses.PortletBody, "portlet-content" },
			{ DefaultClasses.Label, "control-label" },
			{ DefaultClasses.FormGroup, "form-group" },
			{ DefaultClasses.Disabled, "k-state-disabled" },
			{ DefaultClasses.ReadOnly, "mark-readonly" },
			{ DefaultClasses.GroupForm, "form-group-controls" },
			{ DefaultClasses.CorrectField, "has-error" },
			{ DefaultClasses.Row, "row" },
			{ DefaultClasses.ListControl, "form-control" },
		};
		#endregion

		#region Static Variables
		/// <summary>
		/// Entries are never removed, so the style list loaded for a type on first use is kept for
		/// the life of the process.
		/// </summary>
		private static readonly ConcurrentDictionary<Type, List<CssStyle>> StylesCache = new ConcurrentDictionary<Type, List<CssStyle>>();
		#endregion

		#region Public Methods
		public static string GetStyleFor(this DefaultClasses @class)
		{
			return DefaultStyles[@class];
		}

		/// <summary>
		/// Styles the control as configured for the given control type.
		/// </summary>
		public static void CorrectControlStyle(WebControl control, Type configControlType)
		{
			CorrectControlStyle(control, DefaultClasses.Unset, configControlType);
		}

		public static void CorrectControlStyle(WebControl control, DefaultClasses defaultClass = DefaultClasses.Unset, Type configControlType = null)
		{
			if (control == null)
			{
				return;
			}

			var styleConfiguration = ObjectBuilder.GetInstance<ICssStyleConfiguration>();

			if (!String.IsNullOrEmpty(control.CssClass))
			{
				Type type = configControlType ?? control.GetType();

				List<CssStyle> becomeStylesList;
				// If two threads miss at once, both build a list and TryAdd keeps the first; this
				// call still uses the list it built.
				if (!StylesCache.TryGetValue(type, out becomeStylesList))
				{
					becomeStylesList = styleConfiguration.Styles[type]?.UngroupedStyles?.ToList() ?? new List<CssStyle>();

					StylesCache.TryAdd(type, becomeStylesList);
				}

				List<string> inlineStylesList = becomeStylesList.Select(x => x.Name).ToList();

				var styles = control.CssClass.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);

				// Join yields results in the configured order, not the order in CssClass. Example:
				// configured "primary" → "btn btn-primary" and CssClass "primary extra" give
				// classes ["btn btn-primary"] and newcontrols ["extra"], so the result is "btn
				// btn-primary extra".
				var classes = becomeStylesList.Join(styles, item => item.Name, key => key, (item, key) => item.Value);

				var newcontrols = styles.Except(inlineStylesList);

				var cssClasses = classes.Union(newcontrols).Distinct().ToList();

				if (defaultClass != DefaultClasses.Unset)
				{
					cssClasses.Insert(0, DefaultStyles[defaultClass]);
				}

				// When CssClass held only commas and spaces and no default was given, the list is
				// empty and the original value stays.
				control.CssClass = cssClasses.Any() ? String.Join(" ", cssClasses) : control.CssClass;
			}
			else if (defaultClass != DefaultClasses.Unset)
			{
				control.CssClass = DefaultStyles[defaultClass];
			}
		}
		#endregion
	}
}

/*
 * Base for server controls that render a client widget. During Render it merges ControlArguments
 * with the public Arguments, forces enable false when the control is read-only, and passes the
 * result through PrepareArguments. It then serializes the config and registers it with the page
 * under the control's init function. Client change scripts and selection postbacks are folded into
 * a raw "change" handler, and other postback events go into HTML attributes. Inline display or
 * visibility styles are removed and replayed as jQuery calls after the widget is initialized.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using RentaRel.BusinessPlatform.Common.Attributes;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers {
    public abstract class KendoBaseControl : StylableControl {
        #region Static

        /// <summary>
        /// Shared defaults: default and null values are omitted, and enums are written as camelCase
        /// strings, with integer values still accepted.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings {
            DefaultValueHandling = DefaultValueHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { 
                new StringEnumConverter(new CamelCaseNamingStrategy(), true),
            }
        };

        /// <summary>
        /// The hook that Render uses for the config, so subclasses can change how it is serialized.
        /// </summary>
        protected virtual JsonSerializerSettings OwnJsonSerializerSettings {
            get => JsonSerializerSettings;
        }

        #endregion

        protected const string Change = "change";

        /// <summary>
        /// Merged with ControlArguments at render; on a duplicate key the ControlArguments value
        /// wins.
        /// </summary>
        public readonly Dictionary<string, object> Arguments = new Dictionary<string, object>();
        public Web.Interfaces.IPartialRender WrapperControl { get; set; }

        public virtual HtmlTextWriterTag ValidTag => TagKey;
        public virtual string ValidClientId => ClientID;

        protected virtual string InitializationJavaScriptFunction => null;
        /// <summary>
        /// Recomputed on every access, because it calls CreateControlArguments each time.
        /// </summary>
        protected virtual Dictionary<string, object> ControlArguments => CreateControlArguments();

        protected virtual string AdditionalInitializationScript => null;
        protected virtual List<string> OnClientChangeScripts { get; set; } = new List<string>();

        public static string SerializeToJson(object @object, JsonSerializerSettings settings = null) {
            return JsonConvert.SerializeObject(@object, settings ?? JsonSerializerSettings);
        }

        /// <summary>
        /// Always uses the shared static settings, never OwnJsonSerializerSettings.
        /// </summary>
        public static T DeserializeFromJson<T>(string @string) {
            return JsonConvert.DeserializeObject<T>(@string, JsonSerializerSettings);
        }

        public virtual void RegisterCustomEvents(List<Guts.CustomEventsFramework.CustomEvent> customEvents) {
            CustomEventsUtility.RegisterCustomEvents(this, customEvents);
        }

        protected virtual Dictionary<string, object> CreateControlArguments() {
            return null;
        }

        protected virtual void SetArguments() {
        }

        /// <summary>
        /// Wraps any existing change handler. For example, an existing "function(e){a()}" with the
        /// script "b()" becomes "function(e) { (function(e){a()}).apply(this, arguments); b(); }".
        /// </summary>
        protected virtual void KendoPreRender() {
            if (!OnClientChangeScripts.Any()) {
                return;
            }
            var funct = string.Join(";", OnClientChangeScripts) + ";";
            Arguments[Change] = new JRaw(Arguments.ContainsKey(Change)
                ? $"function(e) {{ ({Arguments[Change]}).apply(this, arguments); {funct} }}"
                : $"function(e) {{ {funct} }}");
        }

        protected override void Render(HtmlTextWriter writer) {
            // With no wrapper the control renders; otherwise rendering depends entirely on the
            // wrapper's flag.
            if (WrapperControl?.ShoudlRender ?? true) {
                KendoPreRender();
                EnableOrDisable();
                if (InitializationJavaScriptFunction != null) {
                    // Union keeps pairs whose values differ, and Distinct by key then keeps the
                    // first, so ControlArguments win over Arguments.
                    var c = (ControlArguments ?? new Dictionary<string, object>()).Union(Arguments)
                    .Distinct(new ArgumentsComparer()).ToDictionary(x => x.Key, x => x.Value);
                    if(ReadOnly) {
                        // Read-only always sends enable false, replacing any existing value.
                        c["enable"] = false;
                    }
                    // Subclasses get the merged dictionary last; the base version adds the size
                    // and rounded defaults only when they are absent.
                    var config = PrepareArguments(c);
                    Utility.JsArgumentsHelper.AddJsControl(Page, InitializationJavaScriptFunction, ClientID, SerializeToJson(config, OwnJsonSerializerSettings));

                    if (!string.IsNullOrEmpty(AdditionalInitializationScript)) {
                        Utility.JsArgumentsHelper.AddDomReady(Page, AdditionalInitializationScript);
                    }

                    // Must run after the config is built. It strips display and visibility from
                    // Style, so the element renders without them and is hidden by script after
                    // initControl.
                    var controlVisibilityScript = GetControlVisibilityScript();
                    // Added as a child before base.Render, so the script is written along with the
                    // other children.
                    Controls.Add(new LiteralControl($"<script>VBP.Control.initControl('{ClientID}');{controlVisibilityScript}</script>"));
                }
                base.Render(writer);
            }
        }
        /// <summary>
        /// A container reload with a named container maps to CAC and a temporary cache to NUP;
        /// anything else, or a null handler, sends no reload argument.
        /// </summary>
        public void AddDoPostBackEvent(Enums.ClientSideEvents @event, Common.ActionFramework.ActionDynamicHandler actionDynamicHandler) {
            AddDoPostBackEvent(@event, actionDynamicHandler != null
                    ? actionDynamicHandler.ReloadKind == Common.ActionFramework.ReloadKinds.ContainerOnPage && !string.IsNullOrEmpty(actionDynamicHandler.NameOfContainerToRefresh) ? "{k: 'CAC'}"
                        : actionDynamicHandler.ReloadKind == Common.ActionFramework.ReloadKinds.TemporarilyCache ? "{k: 'NUP'}"
                        : string.Empty
                    : string.Empty);
        }

        public void AddDoPostBackEvent(Enums.ClientSideEvents @event, string kindOfContainerReload = null) {
            var reload = string.IsNullOrEmpty(kindOfContainerReload) ? string.Empty : "," + kindOfContainerReload;
            // For example, ClientID "c1", event value 3 and "{k: 'NUP'}" give
            // __doPostBack('c1',3,{k: 'NUP'});.
            var functionBody = $"__doPostBack('{ClientID}',{(int)@event}{reload});";

            // For widget controls a selection change goes into the client "change" handler rather
            // than into an HTML attribute.
            if (@event == Enums.ClientSideEvents.SelectedIndexChange && Arguments != null && InitializationJavaScriptFunction != null) {
                var functions = new List<string> { };
                functions.AddRange(OnClientChangeScripts);
                functions.Add(functionBody);
                var funct = string.Join(";", functions);
                Arguments[Change] = new JRaw(Arguments.ContainsKey(Change)
                    ? $"function(){{({Arguments[Change]}).apply(this, arguments); {funct}}}"
                    : $"function(){{{funct}}}");
                // Cleared because the scripts are now inside the handler; otherwise KendoPreRender
                // would add them a second time.
                OnClientChangeScripts.Clear();
                return;
            }

            var eventName = StringValueAttribute.GetValue(@event);

            // Other events are added to the HTML attribute named by the event's StringValue.
            var attributeValue = Attributes[eventName];

            // Registering the same postback twice leaves the attribute unchanged.
            if (attributeValue != null && attributeValue.Contains(functionBody)) {
                return;
            }

            // Adds a ";" separator only when an existing attribute value does not already end with
            // one.
            var trimSemiColon = attributeValue != null && !attributeValue.EndsWith(";") ? ";" : "";
            Attributes[eventName] += trimSemiColon + functionBody;
        }

        private void EnableOrDisable() {
            if (!Enabled) {
                SetAsDisabled();
            }
        }

        /// <summary>
        /// Overridable jQuery call text used to replace an inline display style.
        /// </summary>
        protected virtual string SetAsHiddenAndCollapsed() {
            return "hide()";
        }

        /// <summary>
        /// Overridable jQuery call text used to replace an inline visibility style, which keeps the
        /// element's space in the layout.
        /// </summary>
        protected virtual string SetAsHiddenAndExpanded() {
            return "css('visibility', 'hidden')";
        }

        private void TryToSetAsHiddenAndCollapsed(JQueryChain jQueryChain) {
            if (Style[CssClasses.Display] != null) {
                Style.Remove(CssClasses.Display);
                jQueryChain.AddPart(SetAsHiddenAndCollapsed());
            }
        }

        private void TryToSetAsHiddenAndExpanded(JQueryChain jQueryChain) {
            if (Style[CssClasses.Visibility] != null) {
                Style.Remove(CssClasses.Visibility);
                jQueryChain.AddPart(SetAsHiddenAndExpanded());
            }
        }

        /// <summary>
        /// Returns an empty string when neither style was set, because a chain with no calls
        /// renders as nothing.
        /// </summary>
        private string GetControlVisibilityScript() {
            var jQueryChain = new JQueryChain(ClientID, InitializationJavaScriptFunction);
            TryToSetAsHiddenAndCollapsed(jQueryChain);
            TryToSetAsHiddenAndExpanded(jQueryChain);

            return jQueryChain.ToString();
        }

        /// <summary>
        /// Compares pairs by key only, so the merge in Render drops later entries that repeat a
        /// key.
        /// </summary>
        private class ArgumentsComparer : IEqualityComparer<KeyValuePair<string, object>> {
            public bool Equals(KeyValuePair<string, object> x, KeyValuePair<string, object> y) {
                return x.Key.Equals(y.Key);
            }

            public int GetHashCode(KeyValuePair<string, object> obj) {
                return obj.Key.GetHashCode();
            }
        }

        private static class CssClasses {
            public const string Display = "display";
            public const string Visibility = "visibility";
        }

        /// <summary>
        /// Script that looks up the widget instance through the element's data under the init
        /// function's name; JavaScriptValue calls value() on it.
        /// </summary>
        public virtual JRaw KendoJavaScriptControl => new JRaw("$('#" + ClientID + "').data('" + InitializationJavaScriptFunction + "')");

        public virtual JRaw JavaScriptValue => new JRaw(KendoJavaScriptControl + ".value()");

        /// <summary>
        /// Adds size "small" and rounded "medium" only when the caller has not set them.
        /// </summary>
        public virtual object PrepareArguments(Dictionary<string, object> currentArguments) {
            if (!currentArguments.ContainsKey("size"))
                currentArguments.Add("size", "small");

            if (!currentArguments.ContainsKey("rounded"))
                currentArguments.Add("rounded", "medium");

            return currentArguments;
        }
    }

    public abstract class KendoBaseControlWithOwnSerializationSettings : KendoBaseControl {
        protected override JsonSerializerSettings OwnJsonSerializerSettings {
            // Builds a new settings object on each access. It includes default values, so false
            // and 0 are written, and takes null handling and the converter list from the base
            // settings.
            get => new JsonSerializerSettings {
                DefaultValueHandling = DefaultValueHandling.Include,
                NullValueHandling = base.OwnJsonSerializerSettings.NullValueHandling,
                Converters = base.OwnJsonSerializerSettings.Converters
            };
        }
    }
}

/*
 * Collects the JavaScript that a page's controls request during the page lifecycle and injects it
 * into the rendered HTML. Every call resolves a per-page JsContainer kept in Page.Items. That
 * container is created on first use, or taken over from HttpContext.Items when StoreJsContainer
 * ran earlier in the request. Initialize wraps Response.Filter so the outgoing markup gets two
 * script blocks: one before </head> with control registrations and header scripts, and one before
 * </body> with simple scripts plus a jQuery DOM-ready wrapper. Option dictionaries are shared per
 * control type, so values repeated across instances are emitted once as a window-level object.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Web.Controls;

namespace RentaRel.BusinessPlatform.Common.Web.Utility
{
    public static class JsArgumentsHelper
    {
        #region Fields

        /// <summary>
        /// Generated once per AppDomain and shaped as a JavaScript comment, so this Page.Items key
        /// is unlikely to match a key chosen by other code.
        /// </summary>
        static readonly string ScriptKey = $"/*#{Guid.NewGuid()}#*/";

        /// <summary>
        /// Page.Items key of a separate container holding scripts for the page this page transfers
        /// to; that page reads it back through PreviousPage.
        /// </summary>
        private const string TransferKey = "_TransferScripts_";

        #endregion

        [Serializable]
        class ReloadingData
        {
            public JsContainer JsContainer { get; set; }
        }

        [Serializable]
        class JsContainer
        {
            /// <summary>
            /// Maps a key to a map from options text to the control IDs sharing it;
            /// GenerateScriptForControls turns each pair into one VBP.Control.addScript call.
            /// </summary>
            public ConcurrentDictionary<string, ConcurrentDictionary<string, List<string>>> Controls { get; private set; }

            /// <summary>
            /// Keyed scripts emitted in the body block before the DOM-ready wrapper; writing an
            /// existing key replaces its script.
            /// </summary>
            public ConcurrentDictionary<string, string> SimpleScript { get; set; }

            /// <summary>
            /// Keyed scripts emitted in the head block, after the control registrations.
            /// </summary>
            public ConcurrentDictionary<string, string> HeaderScript { get; set; }

            /// <summary>
            /// Unkeyed, so duplicates are kept; rendered inside $(function(){...}).
            /// </summary>
            public ConcurrentBag<string> DomReadyScript { get; private set; }

            /// <summary>
            /// Control type, then registration index, then option name to value text; filled by
            /// RegisterOptions and AddOptions, read by RenderOptions.
            /// </summary>
            public ConcurrentDictionary<Type, ConcurrentDictionary<int, ConcurrentDictionary<string, string>>> Options { get; private set; }

            public JsContainer()
            {
                Controls = new ConcurrentDictionary<string, ConcurrentDictionary<string, List<string>>>();
                SimpleScript = new ConcurrentDictionary<string, string>();
                HeaderScript = new ConcurrentDictionary<string, string>();
                DomReadyScript = new ConcurrentBag<string>();
                Options = new ConcurrentDictionary<Type, ConcurrentDictionary<int, ConcurrentDictionary<string, string>>>();
            }
        }

        /// <summary>
        /// Installs the response filter that injects the collected scripts; repeated calls for the
        /// same page do nothing.
        /// </summary>
        public static void Initialize(Page page)
        {
            RenderJavaScripts(page);
        }

        #region Public methods

        /// <summary>
        /// Stores a copy of options under the next index for the control's type and returns that
        /// index for later RenderOptions or AddOptions calls; the first two registrations of a type
        /// get 0 and 1.
        /// </summary>
        public static int RegisterOptions(this Page page, BaseControlImplementation control, IDictionary<string, string> options)
        {
            var container = PrivateGetContainer(page);
            var controlType = control.GetType();

            var dict = container.Options.GetOrAdd(controlType, i => new ConcurrentDictionary<int, ConcurrentDictionary<string, string>>());
            var count = dict.Count;

            // GetOrAdd keeps an existing entry if the index is already taken, and the returned
            // index then refers to that entry.
            dict.GetOrAdd(count, t => new ConcurrentDictionary<string, string>(options));

            return count;
        }

        /// <summary>
        /// Merges options into registration controlId: a missing entry is created from options, and
        /// existing keys take the new values.
        /// </summary>
        public static void AddOptions(this Page page, BaseControlImplementation control, int controlId, IDictionary<string, string> options)
        {
            var container = PrivateGetContainer(page);

            var controlType = control.GetType();
            var innerDict = container.Options.GetOrAdd(controlType, i => new ConcurrentDictionary<int, ConcurrentDictionary<string, string>>()).GetOrAdd(controlId, i => new ConcurrentDictionary<string, string>(options));

            foreach (var item in options)
            {
                innerDict[item.Key] = item.Value;
            }
        }

        /// <summary>
        /// Returns a JavaScript expression for registration optionsId. Pairs with the same key and
        /// value in every registration of the control's type are written once as
        /// window.&lt;TypeName&gt;, via AddSimpleJs keyed by the type's full name, so a later call
        /// replaces it; only the remaining pairs appear inline.
        /// </summary>
        public static string RenderOptions(this Page page, BaseControlImplementation control, int optionsId)
        {
            var container = PrivateGetContainer(page);

            var commonItems = new Dictionary<string, string>();

            var type = control.GetType();

            // Options is keyed by type, so this loop runs at most once.
            foreach (var controlType in container.Options.Where(x => x.Key == type))
            {
                if (controlType.Value.Count == 0)
                {
                    // A type with no registrations is dropped here.
                    container.Options.TryRemove(controlType.Key);
                    continue;
                }

                // compute intersection
                var e = controlType.Value.GetEnumerator();
                if (e.MoveNext())
                {
                    IDictionary<string, string> intersectionList = e.Current.Value;

                    while (e.MoveNext())
                    {
                        // Intersect compares whole key/value pairs: {a:1,b:2} and {a:1,b:3} leave
                        // {a:1}.
                        intersectionList = intersectionList.Intersect(e.Current.Value).ToDictionary(x => x.Key, x => x.Value);
                    }

                    if (intersectionList.Any())
                    {
                        intersectionList.ToList().ForEach(x => { commonItems[x.Key] = x.Value; });
                    }
                }

                // insert common array into page
                var commonArray = $"window.{controlType.Key.Name}={{{string.Join(",", commonItems.Select(x => x.Key + ":" + x.Value))}}};";
                // Values are inserted as raw text, so each must already be a JavaScript literal;
                // with the example above this writes window.X={a:1}; where X is the type name.
                AddSimpleJs(page, controlType.Key.ToString(), commonArray);
            }

            var exceptItems = container.Options[type][optionsId].Except(commonItems);
            var arguments = $"{{{string.Join(",", exceptItems.Select(x => x.Key + ":" + x.Value))}}}";

            // Continuing the example, the registration holding b:3 yields
            // $.extend({b:3},window.X); a registration with nothing beyond the common pairs yields
            // window.X alone.
            return arguments != "{}" ? $"$.extend({arguments},window.{type.Name})" : $"window.{type.Name}";
        }

        public static void AddHeaderScript(this Page page, string script)
        {
            // A fresh GUID key means this overload never replaces an earlier script.
            AddHeaderScript(page, Guid.NewGuid().ToString(), script);
        }

        public static void AddHeaderScript(this Page page, string key, string script)
        {
            var container = PrivateGetContainer(page);

            container.HeaderScript.AddOrUpdate(key, script, (s1, s2) => s2);
        }

        public static void AddSimpleJs(this Page page, string script)
        {
            // Routes to the bool overload, not the keyed one, so the script gets a GUID key and
            // runs outside the DOM-ready block.
            AddSimpleJs(page, script, false);
        }

        public static void AddSimpleJs(this Page page, string key, string script)
        {
            var container = PrivateGetContainer(page);
            // Last write for a key wins; IsJsRegistered checks these keys.
            container.SimpleScript.AddOrUpdate(key, script, (s1, s2) => s2);
        }

        public static void AddSimpleJs(this Page page, string script, bool domReady)
        {
            var container = PrivateGetContainer(page);
            if (domReady)
            {
                container.DomReadyScript.Add(script);
            }
            else
            {
                AddSimpleJs(page, Guid.NewGuid().ToString(), script);
            }
        }

        /// <summary>
        /// Looks only at simple scripts; header, DOM-ready and control scripts are not checked.
        /// </summary>
        public static bool IsJsRegistered(this Page page, string key)
        {
            var container = PrivateGetContainer(page);

            return container.SimpleScript.ContainsKey(key);
        }

        public static void AddDomReady(this Page page, string script)
        {
            AddSimpleJs(page, script, true);
        }

        /// <summary>
        /// Groups client IDs that share key and options text: calls ("grid","g1","{}") and
        /// ("grid","g2","{}") render VBP.Control.addScript('g1,g2', 'grid', {});.
        /// </summary>
        public static void AddJsControl(this Page page, string key, string controlId, string options)
        {
            var controls = GetControls(page, key);

            controls.AddOrUpdate(
                options,
                new List<string> { controlId },
                (s, list) =>
                {
                    list.Add(controlId);
                    return list;
                });
        }

        #endregion

        /// <summary>
        /// Writes to page.Items[TransferKey], not the page's own container, so this page does not
        /// render these scripts; the target page merges them into its simple scripts when it
        /// generates output.
        /// </summary>
        public static void AddTransferSimpleScripts(this Page page, string key, string script)
        {
            var container = (page.Items[TransferKey] as JsContainer) ?? new JsContainer();
            container.SimpleScript.AddOrUpdate(key, script, (s1, s2) => s2);
            page.Items[TransferKey] = container;
        }

        #region Scripts

        private static ConcurrentDictionary<string, List<string>> GetControls(JsContainer container, string key)
        {
            // Creates an empty entry for an unknown key, so a lookup also registers the key.
            return container.Controls.GetOrAdd(key, new ConcurrentDictionary<string, List<string>>());
        }

        private static ConcurrentDictionary<string, List<string>> GetControls(Page page, string key)
        {
            var container = PrivateGetContainer(page);
            return GetControls(container, key);
        }

        #endregion

        /// <summary>
        /// Copies the current page's container into HttpContext.Items so a page handling the same
        /// request later starts from it instead of an empty container.
        /// </summary>
        public static void StoreJsContainer(this HttpContext context)
        {
            var page = (context.CurrentHandler ?? context.Handler) as Page;
            if (page != null)
            {
                context.Items["_jsContainer_"] = PrivateGetContainer(page);
            }
        }

        #region Container management

        static JsContainer LoadOrCreateContainer()
        {
            // Needs HttpContext.Current; when nothing was stored, each caller gets a new empty
            // container.
            var container = HttpContext.Current.Items["_jsContainer_"] as JsContainer;
            return container == null ? new JsContainer() : container;
        }

        /// <summary>
        /// With removeContainer set, the container is detached from Page.Items so a later lookup
        /// builds a new one. Simple scripts queued by the previous page with
        /// AddTransferSimpleScripts are merged in, overriding equal keys, and the container is then
        /// stored back.
        /// </summary>
        static JsContainer PrivateGetContainer(Page page, bool removeContainer = false)
        {
            var container = page.Items[ScriptKey] as JsContainer;
            if (container == null)
            {
                container = LoadOrCreateContainer();
                page.Items[ScriptKey] = container;
            }

            if (removeContainer)
            {
                page.Items.Remove(ScriptKey);

                if (page.PreviousPage != null)
                {
                    var lastData = page.PreviousPage.Items[TransferKey];
                    var reloadingData = lastData as JsContainer;
                    if (reloadingData != null)
                    {
                        reloadingData.SimpleScript.Keys.ForEach(x =>
                                                                {
                                                                    container.SimpleScript.AddOrUpdate(x, reloadingData.SimpleScript[x], (s1, s2) => s2);
                                                                });
                        page.Items[ScriptKey] = container;
                    }
                }
            }
            return container;
        }

        #endregion

        /// <summary>
        /// DomReadyScript and Options are left as they are.
        /// </summary>
        public static void CleanJsData(this Page page)
        {
            var container = PrivateGetContainer(page);
            container.Controls.Clear();
            container.SimpleScript = new ConcurrentDictionary<string, string>();
            container.HeaderScript = new ConcurrentDictionary<string, string>();
        }

        #region Script generation

        static string GetPattern(string key)
        {
            // The key becomes part of the format string, so it must not contain braces; {0}
            // receives the joined control IDs and {1} the options text.
            return "VBP.Control.addScript('{0}', '" + key + "', {1});";
        }

        static string Format(IEnumerable<string> str)
        {
            // "a();" and "b()" become "a();b();"; no scripts give an empty string.
            var value = string.Join(";", str.Select(x => x.Trim(';')));
            return string.IsNullOrEmpty(value) ? string.Empty : value + ";";
        }

        /// <summary>
        /// Drops control registrations whose key is not the ClientID of a control found under
        /// parentControl, so those keys are expected to be client IDs.
        /// </summary>
        public static void CleanScriptsOfForeginControls(Control parentControl)
        {
            var container = PrivateGetContainer(parentControl.Page);

            var jsControls = container.Controls;

            var shouldStay = ControlUtility.FindControls<Control>(parentControl).Select(control => control.ClientID).ToList();

            jsControls.Keys.Where(key => !shouldStay.Contains(key)).ToList().ForEach(key =>
            {
                ConcurrentDictionary<string, List<string>> temp;
                jsControls.TryRemove(key, out temp);
            });
        }

        static string GenerateScript(Page page, bool generateTags = false)
        {
            var builder = new StringBuilder();
            // Passing true detaches the page's container and merges scripts from a previous page,
            // so callers needing that container must fetch it before this call.
            var container = PrivateGetContainer(page, true);

            if (container.SimpleScript.Any())
            {
                builder.Append(Format(container.SimpleScript.Values));
            }


            // The DOM-ready wrapper is written even when it has no content.
            builder.Append("$(function(){");

            if (container.DomReadyScript.Any())
            {
                builder.Append(Format(container.DomReadyScript));
            }

            builder.Append("});");

            return generateTags
                       ? "<script type=\"text/javascript\">" + builder + "</script>" + Environment.NewLine
                       : builder.AppendLine().ToString();
        }

        static string GenerateScriptForControls(JsContainer container)
        {
            var builder = new StringBuilder();
            foreach (var key in container.Controls.Keys)
            {
                var pattern = GetPattern(key);
                var data = GetControls(container, key).ToDictionary(item => item.Key, item => string.Join(",", item.Value));
                builder.Append(string.Join("", data.Select(x => string.Format(pattern, x.Value, x.Key))));
            }
            return builder.ToString();
        }

        static void RenderJavaScripts(this Page page)
        {
            // Guard so the filter is attached only once per page.
            if (page.Items.Contains("_filterAdded"))
            {
                return;
            }

            page.Items.Add("_filterAdded", true);

            // On a transferred page the filter installed by the previous page is dropped, so this
            // page installs its own.
            if ((page.PreviousPage != null) && (page.Response.Filter is ResponseFilterStream))
            {
                page.Response.Filter.Dispose();
                page.Response.Filter = null;
            }

            if (page.Response.Filter is ResponseFilterStream) return;

            // Marks the injected head script; output already containing it passes through, so
            // scripts are not inserted twice.
            var transformId = string.Format(" id=\"{0}\"", Guid.NewGuid());

            var responseFilter = new ResponseFilterStream(page.Response.Filter);
            page.Response.Filter?.Dispose();
            page.Response.Filter = responseFilter;

            responseFilter.TransformString += (str =>
                                               {
                                                   // Output that already carries the marker, looks like
                                                   // a JSON object, or looks like a jQuery callback
                                                   // ending in a semicolon is returned unchanged.
                                                   if (str.Contains(transformId) || (str.StartsWith("{") && str.EndsWith("}")) || (str.StartsWith("jQuery") && str.EndsWith(";")))
                                                   {
                                                       return str;
                                                   }

                                                   // Fetched before GenerateScript detaches the page's
                                                   // container, so control and header scripts come from
                                                   // the same instance.
                                                   var container = PrivateGetContainer(page);

                                                   var lastScript = GenerateScript(page, true);
                                                   var jsMethods = GenerateScriptForControls(container);

                                                   // The head block goes before the last </head>;
                                                   // without one, after the last external script tag;
                                                   // failing both, in front of the body block.
                                                   var headEndTag = str.LastIndexOf("</head>", StringComparison.OrdinalIgnoreCase);

                                                   var script = "<script type=\"text/javascript\"" + transformId + ">" + jsMethods + Format(container.HeaderScript
                                                                            .Values) + "</script>";
                                                   if (headEndTag > -1)
                                                   {
                                                       str = str.Insert(headEndTag, script);
                                                   }
                                                   else
                                                   {
                                                       var lastScriptTag = str.LastIndexOf("<script src", StringComparison.OrdinalIgnoreCase);
                                                       if (lastScriptTag > -1)
                                                       {
                                                           var tagEndStr = "</script>";
                                                           str = str.Insert(str.IndexOf(tagEndStr, lastScriptTag, StringComparison.OrdinalIgnoreCase) + tagEndStr.Length, script);
                                                       }
                                                       else
                                                       {
                                                           lastScript = script + lastScript;
                                                       }
                                                   }

                                                   var end = str.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
                                                   // The body block goes before the last </body>, or is
                                                   // appended when the markup has none.
                                                   return end > -1 ? str.Insert(end, lastScript) : (str + lastScript);
                                               });
        }

        #endregion
    }

    internal static class ConcurrentDictionaryExtensions
    {
        /// <summary>
        /// Removes a key without handing back the removed value; a missing key is ignored.
        /// </summary>
        public static void TryRemove<TK, TV>(this ConcurrentDictionary<TK, TV> dictionary, TK key)
        {
            TV val;
            dictionary.TryRemove(key, out val);
        }
    }
}

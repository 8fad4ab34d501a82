namespace RentaRel.BusinessPlatform.Workflow.Host.Resources.Lang {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class WorkflowHost {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal WorkflowHost() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RentaRel.BusinessPlatform.Workflow.Host.Resources.Lang.WorkflowHost", typeof(WorkflowHost).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error while starting the workflow service.
        /// </summary>
        internal static string BladPodczasStartowaniaSerwisuWorkflow {
            get {
                return ResourceManager.GetString("BladPodczasStartowaniaSerwisuWorkflow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The check of the application configuration failed.
        /// </summary>
        internal static string NiePowiodloSieSprawdzaniePoprawnosciKonfiguracjiAplikacji {
            get {
                return ResourceManager.GetString("NiePowiodloSieSprawdzaniePoprawnosciKonfiguracjiAplikacji", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Process {0} was unloaded.
        /// </summary>
        internal static string Proces0ZostalWyladowany {
            get {
                return ResourceManager.GetString("Proces0ZostalWyladowany", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Process {0} was loaded.
        /// </summary>
        internal static string Proces0ZostalZaladowany {
            get {
                return ResourceManager.GetString("Proces0ZostalZaladowany", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The workflow runtime was started.{0}Maximum workflows: {1}, maximum loaded workflows: {2}.
        /// </summary>
        internal static string RuntimeWorkflowZostalUruchomiony {
            get {
                return ResourceManager.GetString("RuntimeWorkflowZostalUruchomiony", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The workflow runtime was stopped.
        /// </summary>
        internal static string RuntimeWorkflowZostalZatrzymany {
            get {
                return ResourceManager.GetString("RuntimeWorkflowZostalZatrzymany", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Starting the WorkflowRuntimeEnvironment host component.
        /// </summary>
        internal static string UruchamianieKomponentuWorkflowRuntimeEnvironmentHost {
            get {
                return ResourceManager.GetString("UruchamianieKomponentuWorkflowRuntimeEnvironmentHost", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to An exception the workflow service did not handle occurred in process {0}.
        /// </summary>
        internal static string WProcesie0WystapilWyjatekKtoryNieZostalObsluzonyWSerwisieWorkflow {
            get {
                return ResourceManager.GetString("WProcesie0WystapilWyjatekKtoryNieZostalObsluzonyWSerwisieWorkflow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to An unhandled exception occurred: {0}
        /// </summary>
        internal static string WystapilNieobsluzonyWyjatek0 {
            get {
                return ResourceManager.GetString("WystapilNieobsluzonyWyjatek0", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stopping the WorkflowRuntimeEnvironment host component.
        /// </summary>
        internal static string ZatrzymywanieKomponentuWorkflowRuntimeEnvironmentHost {
            get {
                return ResourceManager.GetString("ZatrzymywanieKomponentuWorkflowRuntimeEnvironmentHost", resourceCulture);
            }
        }
    }
}

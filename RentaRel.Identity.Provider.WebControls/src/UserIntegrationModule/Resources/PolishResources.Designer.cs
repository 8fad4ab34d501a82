namespace RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class PolishResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources.PolishResources", typeof(PolishResources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string AccountName {
            get {
                return ResourceManager.GetString("AccountName", resourceCulture);
            }
        }

        internal static string Application {
            get {
                return ResourceManager.GetString("Application", resourceCulture);
            }
        }

        internal static string ClientInfo {
            get {
                return ResourceManager.GetString("ClientInfo", resourceCulture);
            }
        }

        internal static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }

        internal static string DateFrom {
            get {
                return ResourceManager.GetString("DateFrom", resourceCulture);
            }
        }

        internal static string DateTo {
            get {
                return ResourceManager.GetString("DateTo", resourceCulture);
            }
        }

        internal static string Details {
            get {
                return ResourceManager.GetString("Details", resourceCulture);
            }
        }

        internal static string EventDetails {
            get {
                return ResourceManager.GetString("EventDetails", resourceCulture);
            }
        }

        internal static string EventsList {
            get {
                return ResourceManager.GetString("EventsList", resourceCulture);
            }
        }

        internal static string Exception {
            get {
                return ResourceManager.GetString("Exception", resourceCulture);
            }
        }

        internal static string FinishButton {
            get {
                return ResourceManager.GetString("FinishButton", resourceCulture);
            }
        }

        internal static string FinishTitle {
            get {
                return ResourceManager.GetString("FinishTitle", resourceCulture);
            }
        }

        internal static string FirstName {
            get {
                return ResourceManager.GetString("FirstName", resourceCulture);
            }
        }

        internal static string ID {
            get {
                return ResourceManager.GetString("ID", resourceCulture);
            }
        }

        internal static string Ident {
            get {
                return ResourceManager.GetString("Ident", resourceCulture);
            }
        }

        internal static string InvalidDate {
            get {
                return ResourceManager.GetString("InvalidDate", resourceCulture);
            }
        }

        internal static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }

        internal static string MainProfile {
            get {
                return ResourceManager.GetString("MainProfile", resourceCulture);
            }
        }

        internal static string NewAccount {
            get {
                return ResourceManager.GetString("NewAccount", resourceCulture);
            }
        }

        internal static string NewProfile {
            get {
                return ResourceManager.GetString("NewProfile", resourceCulture);
            }
        }

        internal static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }

        internal static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }

        internal static string Return {
            get {
                return ResourceManager.GetString("Return", resourceCulture);
            }
        }

        internal static string Role {
            get {
                return ResourceManager.GetString("Role", resourceCulture);
            }
        }

        internal static string Source {
            get {
                return ResourceManager.GetString("Source", resourceCulture);
            }
        }

        internal static string SurName {
            get {
                return ResourceManager.GetString("SurName", resourceCulture);
            }
        }

        internal static string UserAppNoSelectError {
            get {
                return ResourceManager.GetString("UserAppNoSelectError", resourceCulture);
            }
        }

        internal static string WizardAccount {
            get {
                return ResourceManager.GetString("WizardAccount", resourceCulture);
            }
        }

        internal static string WizardAttributes {
            get {
                return ResourceManager.GetString("WizardAttributes", resourceCulture);
            }
        }

        internal static string WizardPassword {
            get {
                return ResourceManager.GetString("WizardPassword", resourceCulture);
            }
        }

        internal static string WizardApplications {
            get {
                return ResourceManager.GetString("WizardApplications", resourceCulture);
            }
        }

        internal static string WizardProfile {
            get {
                return ResourceManager.GetString("WizardProfile", resourceCulture);
            }
        }

        internal static string WizardRoles {
            get {
                return ResourceManager.GetString("WizardRoles", resourceCulture);
            }
        }

        internal static string WizardUnits {
            get {
                return ResourceManager.GetString("WizardUnits", resourceCulture);
            }
        }
    }
}

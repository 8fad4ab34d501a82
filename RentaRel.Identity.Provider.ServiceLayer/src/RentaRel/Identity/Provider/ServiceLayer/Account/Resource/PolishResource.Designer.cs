namespace RentaRel.Identity.Provider.ServiceLayer.Account.Resource {
    /// <summary>
    ///   Klasa zasobu ciągu znaków itp. z określonymi ustawieniami języka.
    /// </summary>
    // Ta klasa została wygenerowana automatycznie za pomocą narzędzia StronglyTypedResourceBuilder
    // za pomocą narzędzia takiego jak ResGen lub Visual Studio.
    // Aby dodać lub usunąć stałą, edytuj plik ResX, a następnie
    // ponownie uruchom narzędzie ResGen z opcją /str lub ponownie utwórz projekt w programie VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class PolishResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        ///   Ta klasa została wygenerowana automatycznie za pomocą narzędzia takiego jak ResGen lub Visual Studio.
        ///   Aby dodać lub usunąć stałą, edytuj plik ResX, a następnie
        ///   ponownie uruchom narzędzie ResGen z opcją /str lub ponownie utwórz projekt w programie VS.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PolishResource() {
        }
        
        /// <summary>
        ///   Zwraca buforowane wystąpienie menedżera ResourceManager używane w tej klasie.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RentaRel.Identity.Provider.ServiceLayer.Account.Resource.PolishResource", typeof(PolishResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Przesłania bieżącą właściwość CurrentUICulture bieżącego wątku dla wszystkich
        ///   przypadków przeszukiwania zasobów za pomocą tej klasy zasobów w stylu wzorca.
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
        ///   „context should not be null” type condition string
        /// </summary>
        internal static string ConfigurationException {
            get {
                return ResourceManager.GetString("ConfigurationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Search localized string similar to Aktywacja konta.
        /// </summary>
        internal static string HistAccountActivate {
            get {
                return ResourceManager.GetString("HistAccountActivate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Search localized string similar to Aktywne.
        /// </summary>
        internal static string HistAccountActive {
            get {
                return ResourceManager.GetString("HistAccountActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Search localized string similar to Dezaktywacja konta.
        /// </summary>
        internal static string HistAccountDeactivate {
            get {
                return ResourceManager.GetString("HistAccountDeactivate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Search localized string similar to Nieaktywne.
        /// </summary>
        internal static string HistAccountInactive {
            get {
                return ResourceManager.GetString("HistAccountInactive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Search localized string similar to Zmieniono na:.
        /// </summary>
        internal static string HistChangesDescription {
            get {
                return ResourceManager.GetString("HistChangesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Search localized string similar to Miasto.
        /// </summary>
        internal static string HistCity {
            get {
                return ResourceManager.GetString("HistCity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Search localized string similar to E-mail.
        /// </summary>
        internal static string HistEmail {
            get {
                return ResourceManager.GetString("HistEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Search localized string similar to Imię.
        /// </summary>
        internal static string HistFirstName {
            get {
                return ResourceManager.GetString("HistFirstName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Search localized string similar to Dodanie obiektu:.
        /// </summary>
        internal static string HistInsertDescription {
            get {
                return ResourceManager.GetString("HistInsertDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Search localized string similar to Nazwa.
        /// </summary>
        internal static string HistName {
            get {
                return ResourceManager.GetString("HistName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Search localized string similar to Nr tel.
        /// </summary>
        internal static string HistPhoneNumber {
            get {
                return ResourceManager.GetString("HistPhoneNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Search localized string similar to Tożsamość podstawowa.
        /// </summary>
        internal static string HistPrimaryId {
            get {
                return ResourceManager.GetString("HistPrimaryId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Search localized string similar to Tożsamość pomocnicza.
        /// </summary>
        internal static string HistSecondaryId {
            get {
                return ResourceManager.GetString("HistSecondaryId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Search localized string similar to Ulica.
        /// </summary>
        internal static string HistStreet {
            get {
                return ResourceManager.GetString("HistStreet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Search localized string similar to Nr ulicy.
        /// </summary>
        internal static string HistStreetNo {
            get {
                return ResourceManager.GetString("HistStreetNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Search localized string similar to Nazwisko.
        /// </summary>
        internal static string HistSurname {
            get {
                return ResourceManager.GetString("HistSurname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Search localized string similar to System.
        /// </summary>
        internal static string HistSystemName {
            get {
                return ResourceManager.GetString("HistSystemName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Search localized string similar to Kod pocztowy.
        /// </summary>
        internal static string HistZipCode {
            get {
                return ResourceManager.GetString("HistZipCode", resourceCulture);
            }
        }
    }
}

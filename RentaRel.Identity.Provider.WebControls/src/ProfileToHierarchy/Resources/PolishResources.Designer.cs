namespace RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources {
    /// <summary>
    ///   Klasa zasobu wymaga silnego typowania służąca do wyszukiwania zlokalizowanych ciągów itd.
    /// </summary>
    // Ta klasa została wygenerowana automatycznie za pomocą narzędzia StronglyTypedResourceBuilder
    // klasa za pomocą narzędzia takiego jak ResGen lub Visual Studio.
    // Aby dodać lub usunąć członka, edytuj plik ALX i ponownie uruchom narzędzie ResGen
    // z opcją /str lub przebuduj swój projekt VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class PolishResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PolishResources() {
        }
        
        /// <summary>
        ///   Zwraca zbuforowane wystąpienie menedżera zasobów używane przez tę klasę.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources.PolishResour" +
                            "ces", typeof(PolishResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Przesłania bieżącą wartość CurrentUICulture bieżącego wątku dla wszystkich
        ///   przypadków przeszukiwania zasobów za pomocą tej klasy zasobu wymagającej silnego typowania.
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
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Jednostka do przypisania.
        /// </summary>
        internal static string AccountListNavigator {
            get {
                return ResourceManager.GetString("AccountListNavigator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Aplikacja.
        /// </summary>
        internal static string Application {
            get {
                return ResourceManager.GetString("Application", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Powrót.
        /// </summary>
        internal static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wybierz.
        /// </summary>
        internal static string Choose {
            get {
                return ResourceManager.GetString("Choose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Data od.
        /// </summary>
        internal static string DateFrom {
            get {
                return ResourceManager.GetString("DateFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Data do.
        /// </summary>
        internal static string DateTo {
            get {
                return ResourceManager.GetString("DateTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił Błąd.
        /// </summary>
        internal static string ErrorOccured {
            get {
                return ResourceManager.GetString("ErrorOccured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Imię.
        /// </summary>
        internal static string FirstName {
            get {
                return ResourceManager.GetString("FirstName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do musi być większa niż.
        /// </summary>
        internal static string HasToBeGraterThan {
            get {
                return ResourceManager.GetString("HasToBeGraterThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Brak przypisań jednostek dla konta.
        /// </summary>
        internal static string HierarchyEmpty {
            get {
                return ResourceManager.GetString("HierarchyEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Brak wyników wyszukiwania.
        /// </summary>
        internal static string HierarchySearchError {
            get {
                return ResourceManager.GetString("HierarchySearchError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Brak jednostek w hierarchii.
        /// </summary>
        internal static string HierarchyTreeEmpty {
            get {
                return ResourceManager.GetString("HierarchyTreeEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nazwisko.
        /// </summary>
        internal static string LastName {
            get {
                return ResourceManager.GetString("LastName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nazwa.
        /// </summary>
        internal static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie wybrano wiersza.
        /// </summary>
        internal static string NoRowSelected {
            get {
                return ResourceManager.GetString("NoRowSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Identyfikator pierwotny.
        /// </summary>
        internal static string PrimaryIdentificator {
            get {
                return ResourceManager.GetString("PrimaryIdentificator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Profil.
        /// </summary>
        internal static string ProfileListNavigator {
            get {
                return ResourceManager.GetString("ProfileListNavigator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Profil.
        /// </summary>
        internal static string ProfilName {
            get {
                return ResourceManager.GetString("ProfilName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Usuń.
        /// </summary>
        internal static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Przypisanie jednostki dla konta zostało zapisane.
        /// </summary>
        internal static string SaveSuccess {
            get {
                return ResourceManager.GetString("SaveSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Identyfikator wtórny.
        /// </summary>
        internal static string SecondaryIdentifier {
            get {
                return ResourceManager.GetString("SecondaryIdentifier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wybierz pole tekstowe, dla którego chcesz przypisać jednostkę..
        /// </summary>
        internal static string SetProfileUnitError {
            get {
                return ResourceManager.GetString("SetProfileUnitError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Jednostka.
        /// </summary>
        internal static string UnitChoiceNavigator {
            get {
                return ResourceManager.GetString("UnitChoiceNavigator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Struktura.
        /// </summary>
        internal static string UnitStructure {
            get {
                return ResourceManager.GetString("UnitStructure", resourceCulture);
            }
        }
    }
}

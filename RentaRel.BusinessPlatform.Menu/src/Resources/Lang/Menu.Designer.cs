namespace RentaRel.BusinessPlatform.Menu.Resources.Lang {
    /// <summary>
    ///   Klasa zasobu wymagająca typu do przeszukiwania zlokalizowanych ciągów itp.
    /// </summary>
    // Tę klasę wygenerowano automatycznie za pomocą narzędzia StronglyTypedResourceBuilder.
    // Klasa została wygenerowana za pomocą narzędzia takiego jak ResGen lub Visual Studio.
    // Aby dodać lub usunąć element, wyedytuj plik ResX i ponownie uruchom narzędzie ResGen
    // z opcją /str lub ponownie utwórz projekt VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Menu {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Menu() {
        }
        
        /// <summary>
        ///   Zwraca buforowane wystąpienie elementu ResourceManager użyte przez tę klasę.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RentaRel.BusinessPlatform.Menu.Resources.Lang.Menu", typeof(Menu).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Przesłania bieżącą właściwość CurrentUICulture bieżącego wątku dla wszystkich
        ///   przypadków przeszukiwania zasobów za pomocą tej silnie typizowanej klasy zasobu.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do (Brak).
        /// </summary>
        public static string Brak {
            get {
                return ResourceManager.GetString("Brak", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do (Dynamiczny).
        /// </summary>
        public static string Dynamiczny {
            get {
                return ResourceManager.GetString("Dynamiczny", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Element.
        /// </summary>
        public static string Element {
            get {
                return ResourceManager.GetString("Element", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Formularz.
        /// </summary>
        public static string Formularz {
            get {
                return ResourceManager.GetString("Formularz", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Konfiguracja formuły nie zawiera wymaganego elementu {0}..
        /// </summary>
        public static string KonfiguracjaFormulyNieZawieraWymaganegoElementu0 {
            get {
                return ResourceManager.GetString("KonfiguracjaFormulyNieZawieraWymaganegoElementu0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Konfiguracja menu nie została ustawiona.
        /// </summary>
        public static string KonfiguracjaFormulyNieZostalaUstawiona {
            get {
                return ResourceManager.GetString("KonfiguracjaFormulyNieZostalaUstawiona", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Konfiguracja formuły zawiera nieobsługiwany typ elementu &quot;{0}&quot;. Element nie będzie uwzględniony w formule. Dostępne typy elementów to: Właściwość, Stała, Funkcja.
        /// </summary>
        public static string KonfiguracjaFormulyZawieraNieobslugiwanyTypElementu0 {
            get {
                return ResourceManager.GetString("KonfiguracjaFormulyZawieraNieobslugiwanyTypElementu0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Lista.
        /// </summary>
        public static string Lista {
            get {
                return ResourceManager.GetString("Lista", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Lista z podglądem.
        /// </summary>
        public static string ListaZPodgladem {
            get {
                return ResourceManager.GetString("ListaZPodgladem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do JavaScript.
        /// </summary>
        public static string MenuItemMode_JavaScript {
            get {
                return ResourceManager.GetString("MenuItemMode_JavaScript", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Link aplikacji.
        /// </summary>
        public static string MenuItemMode_Url {
            get {
                return ResourceManager.GetString("MenuItemMode_Url", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Dialog jQuery.
        /// </summary>
        public static string MenuOpenMode_JQueryDialog {
            get {
                return ResourceManager.GetString("MenuOpenMode_JQueryDialog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Nowa Karta.
        /// </summary>
        public static string MenuOpenMode_NewTab {
            get {
                return ResourceManager.GetString("MenuOpenMode_NewTab", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Nowe Okno.
        /// </summary>
        public static string MenuOpenMode_NewWindow {
            get {
                return ResourceManager.GetString("MenuOpenMode_NewWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Otwórz w IFrame.
        /// </summary>
        public static string MenuOpenMode_OpenInIFrame {
            get {
                return ResourceManager.GetString("MenuOpenMode_OpenInIFrame", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Na nową stronę.
        /// </summary>
        public static string MenuOpenMode_ReloadPage {
            get {
                return ResourceManager.GetString("MenuOpenMode_ReloadPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Poziomo.
        /// </summary>
        public static string MenuOrientation_Horizontal {
            get {
                return ResourceManager.GetString("MenuOrientation_Horizontal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Pionowo.
        /// </summary>
        public static string MenuOrientation_Vertical {
            get {
                return ResourceManager.GetString("MenuOrientation_Vertical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Proces.
        /// </summary>
        public static string MicroProcess {
            get {
                return ResourceManager.GetString("MicroProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Wersjonowalny element konfiguracyjny {0} z repozytorium jest oznaczony jako konfiguracja domyślna.
        /// </summary>
        public static string MoreThanOneDefaultMenuIsDefinedInTheVersionServer0 {
            get {
                return ResourceManager.GetString("MoreThanOneDefaultMenuIsDefinedInTheVersionServer0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Na podstawie ról.
        /// </summary>
        public static string NaPodstawieRol {
            get {
                return ResourceManager.GetString("NaPodstawieRol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Na podstawie uprawnień.
        /// </summary>
        public static string NaPodstawieUprawnienia {
            get {
                return ResourceManager.GetString("NaPodstawieUprawnienia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Pozwala określić listę ról, dla których adres jest dostępny.
        /// </summary>
        public static string PozwalaOkreslicListeRol {
            get {
                return ResourceManager.GetString("PozwalaOkreslicListeRol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Proces.
        /// </summary>
        public static string Proces {
            get {
                return ResourceManager.GetString("Proces", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do (Pusty).
        /// </summary>
        public static string Pusty {
            get {
                return ResourceManager.GetString("Pusty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Raport.
        /// </summary>
        public static string Raport {
            get {
                return ResourceManager.GetString("Raport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Rola.
        /// </summary>
        public static string Rola {
            get {
                return ResourceManager.GetString("Rola", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Role.
        /// </summary>
        public static string Role {
            get {
                return ResourceManager.GetString("Role", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Strona specjalna.
        /// </summary>
        public static string StronaSpecjalna {
            get {
                return ResourceManager.GetString("StronaSpecjalna", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Strony specjalne.
        /// </summary>
        public static string StronySpecjalne {
            get {
                return ResourceManager.GetString("StronySpecjalne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Widoczne dla wszystkich.
        /// </summary>
        public static string WidoczneDlaWszystkich {
            get {
                return ResourceManager.GetString("WidoczneDlaWszystkich", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Własny adres.
        /// </summary>
        public static string WlasnyAdres {
            get {
                return ResourceManager.GetString("WlasnyAdres", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do (Wszystkie).
        /// </summary>
        public static string Wszystkie {
            get {
                return ResourceManager.GetString("Wszystkie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Odnajduje zlokalizowany ciąg podobny do Zestaw dostępnych stron specjalnych.
        /// </summary>
        public static string ZestawDostepnychStronSpecjalnych {
            get {
                return ResourceManager.GetString("ZestawDostepnychStronSpecjalnych", resourceCulture);
            }
        }
    }
}

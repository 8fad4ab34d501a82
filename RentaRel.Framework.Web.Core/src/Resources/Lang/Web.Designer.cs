namespace RentaRel.Framework.Web.Core.Resources.Lang {
    
    
    /// <summary>
    ///   Klasa zasobu wymagająca pisania wielkimi literami, wyszukująca zlokalizowane ciągi itd.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Web {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Web() {
        }
        
        /// <summary>
        ///   Zwraca buforowane wystąpienie ResourceManager użyte przez tą klasę.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RentaRel.Framework.Web.Core.Resources.Lang.Web", typeof(Web).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Przesłania właściwość CurrentUICulture bieżącego wątku dla wszystkich
        ///   przypadków przeszukiwania zasobów, które używają tej wyspecjalizowanej klasy zasobów.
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
        ///   Wyszukuje zlokalizowany ciąg podobny do ["Poniedziałek, Wtorek, Środa, Czwartek, Piątek, Sobota, Niedziela"].
        /// </summary>
        internal static string C_DniNazwy {
            get {
                return ResourceManager.GetString("C_DniNazwy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg podobny do ["Pn, Wt, Śr, Cz, Pt, So, Ni"].
        /// </summary>
        internal static string C_DniNazwyMin {
            get {
                return ResourceManager.GetString("C_DniNazwyMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg podobny do ["Poniedziałek, Wtorek, Środa, Czwartek, Piątek, Sobota, Niedziela"].
        /// </summary>
        internal static string C_DniNazwySkrot {
            get {
                return ResourceManager.GetString("C_DniNazwySkrot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg podobny do Dzis.
        /// </summary>
        internal static string C_Dzis {
            get {
                return ResourceManager.GetString("C_Dzis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg podobny do Kalendarz.
        /// </summary>
        internal static string C_Kalendarz {
            get {
                return ResourceManager.GetString("C_Kalendarz", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg podobny do ["Styczeń, Luty, Marzec, Kwiecień, Maj, Czerwiec, Lipiec, Sierpień, Wrzesień, Październik, Listopad, Grudzień"].
        /// </summary>
        internal static string C_MiesiaceNazwy {
            get {
                return ResourceManager.GetString("C_MiesiaceNazwy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg podobny do ["Styczeń, Luty, Marzec, Kwiecień, Maj, Czerwiec, Lipiec, Sierpień, Wrzesień, Październik, Listopad, Grudzień"].
        /// </summary>
        internal static string C_MiesiaceNazwySkrot {
            get {
                return ResourceManager.GetString("C_MiesiaceNazwySkrot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg podobny do Następny miesiąc.
        /// </summary>
        internal static string C_NastepnyMiesiac {
            get {
                return ResourceManager.GetString("C_NastepnyMiesiac", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg podobny do Poprzedni miesiąc.
        /// </summary>
        internal static string C_PoprzedniMiesiac {
            get {
                return ResourceManager.GetString("C_PoprzedniMiesiac", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg podobny do Wyczyść.
        /// </summary>
        internal static string C_Wyczysc {
            get {
                return ResourceManager.GetString("C_Wyczysc", resourceCulture);
            }
        }
    }
}

namespace RentaRel.Framework.Environment.Properties {
    using System;
    
    
    /// <summary>
    ///   Klasa zasobu wymagająca zabezpieczenia typu itp.
    /// </summary>
    // Ta klasa została wygenerowana automatycznie za pomocą klasy StronglyTypedResourceBuilder
    // przez narzędzie, takie jako ResGen lub Visual Studio.
    // Aby dodać lub usunąć składową, edytuj plik ResX i ponownie uruchom narzędzie ResGen
    // z opcją /str lub ponownie utwórz projekt programu VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Zwraca buforowane wystąpienie klasy ResourceManager użyte przez tę klasę.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RentaRel.Framework.Environment.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Przesłania właściwość CurrentUICulture bieżącego wątku dla wszystkich
        ///   przypadków przeszukiwania zasobów tej klasy wymagającej zabezpieczenia typu.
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
        
        internal static string _0KomunikatyWszystkich1Poprawnych2Ostrzezen3Bledow4 {
            get {
                return ResourceManager.GetString("_0KomunikatyWszystkich1Poprawnych2Ostrzezen3Bledow4", resourceCulture);
            }
        }
        
        internal static string BRAKBLEDOW {
            get {
                return ResourceManager.GetString("BRAKBLEDOW", resourceCulture);
            }
        }
        
        internal static string ConnectionString0BlednaKonfiguracjaElementuProviderNamePoprawneWartosci1 {
            get {
                return ResourceManager.GetString("ConnectionString0BlednaKonfiguracjaElementuProviderNamePoprawneWartosci1", resourceCulture);
            }
        }
        
        internal static string ConnectionString0JestPoprawny {
            get {
                return ResourceManager.GetString("ConnectionString0JestPoprawny", resourceCulture);
            }
        }
        
        internal static string DirectoryCheck_Diagnose_Zapis_do_katalogu_mozliwy {
            get {
                return ResourceManager.GetString("DirectoryCheck_Diagnose_Zapis_do_katalogu_mozliwy", resourceCulture);
            }
        }
        
        internal static string DirectoryCheck_Katalog__nie_istnieje {
            get {
                return ResourceManager.GetString("DirectoryCheck_Katalog__nie_istnieje", resourceCulture);
            }
        }
        
        internal static string DirectoryCheckBladPodczasSprawdzaniaUprawnienDlaKatalogu {
            get {
                return ResourceManager.GetString("DirectoryCheckBladPodczasSprawdzaniaUprawnienDlaKatalogu", resourceCulture);
            }
        }
        
        internal static string DirectoryCheckBrakUprawnienDoKatalogu {
            get {
                return ResourceManager.GetString("DirectoryCheckBrakUprawnienDoKatalogu", resourceCulture);
            }
        }
        
        internal static string DirectoryCheckDiagnoseBrakUprawnienDoOdczytu {
            get {
                return ResourceManager.GetString("DirectoryCheckDiagnoseBrakUprawnienDoOdczytu", resourceCulture);
            }
        }
        
        internal static string DirectoryCheckDiagnoseBrakUprawnienDoZapisu {
            get {
                return ResourceManager.GetString("DirectoryCheckDiagnoseBrakUprawnienDoZapisu", resourceCulture);
            }
        }
        
        internal static string DirectoryCheckDiagnoseNieMoznaUzyskacListyUprawnien {
            get {
                return ResourceManager.GetString("DirectoryCheckDiagnoseNieMoznaUzyskacListyUprawnien", resourceCulture);
            }
        }
        
        internal static string DirectoryCheckDiagnoseOdczytZKatalogu0Mozliwy {
            get {
                return ResourceManager.GetString("DirectoryCheckDiagnoseOdczytZKatalogu0Mozliwy", resourceCulture);
            }
        }
        
        internal static string FileCheck_Diagnose_Zapis_do_pliku_mozliwy {
            get {
                return ResourceManager.GetString("FileCheck_Diagnose_Zapis_do_pliku_mozliwy", resourceCulture);
            }
        }
        
        internal static string FileCheck_Plik__nie_istnieje {
            get {
                return ResourceManager.GetString("FileCheck_Plik__nie_istnieje", resourceCulture);
            }
        }
        
        internal static string FileCheckBladPodczasSprawdzaniaUprawnienDlaPliku {
            get {
                return ResourceManager.GetString("FileCheckBladPodczasSprawdzaniaUprawnienDlaPliku", resourceCulture);
            }
        }
        
        internal static string FileCheckBrakUprawnienDoPliku {
            get {
                return ResourceManager.GetString("FileCheckBrakUprawnienDoPliku", resourceCulture);
            }
        }
        
        internal static string FileCheckDiagnoseBrakUprawnienDoOdczytu {
            get {
                return ResourceManager.GetString("FileCheckDiagnoseBrakUprawnienDoOdczytu", resourceCulture);
            }
        }
        
        internal static string FileCheckDiagnoseBrakUprawnienDoZapisu {
            get {
                return ResourceManager.GetString("FileCheckDiagnoseBrakUprawnienDoZapisu", resourceCulture);
            }
        }
        
        internal static string FileCheckDiagnoseNieMoznaUzyskacListyUprawnien {
            get {
                return ResourceManager.GetString("FileCheckDiagnoseNieMoznaUzyskacListyUprawnien", resourceCulture);
            }
        }
        
        internal static string FileCheckDiagnoseOdczytZPliku0Mozliwy {
            get {
                return ResourceManager.GetString("FileCheckDiagnoseOdczytZPliku0Mozliwy", resourceCulture);
            }
        }
        
        internal static string NieMoznaNawiazacPolaczeniaZBazaDanychDlaConnectionString0SzczegolyBledu1 {
            get {
                return ResourceManager.GetString("NieMoznaNawiazacPolaczeniaZBazaDanychDlaConnectionString0SzczegolyBledu1", resourceCulture);
            }
        }
        
        internal static string OpcjonalnyParametr0NieZostalOdnalezionyWKonfiguracji {
            get {
                return ResourceManager.GetString("OpcjonalnyParametr0NieZostalOdnalezionyWKonfiguracji", resourceCulture);
            }
        }
        
        internal static string Parametr0NieZostalOdnalezionyWKonfiguracji {
            get {
                return ResourceManager.GetString("Parametr0NieZostalOdnalezionyWKonfiguracji", resourceCulture);
            }
        }
        
        internal static string Parametr0ZnajdujeSieWKonfiguracjiAleJegoWartoscJestNiezgodnaZeSprawdzajacymGoWyrazeniemRegularnym1 {
            get {
                return ResourceManager.GetString("Parametr0ZnajdujeSieWKonfiguracjiAleJegoWartoscJestNiezgodnaZeSprawdzajacymGoWyrazen" +
                        "iemRegularnym1", resourceCulture);
            }
        }
        
        internal static string Parametr0ZnajdujeSieWKonfiguracjiAleNieUstawionoMuZadnejWartosci {
            get {
                return ResourceManager.GetString("Parametr0ZnajdujeSieWKonfiguracjiAleNieUstawionoMuZadnejWartosci", resourceCulture);
            }
        }
        
        internal static string Parametr0ZnajdujeSieWKonfiguracjiISpelniaWszystkieSprawdzaneWarunki {
            get {
                return ResourceManager.GetString("Parametr0ZnajdujeSieWKonfiguracjiISpelniaWszystkieSprawdzaneWarunki", resourceCulture);
            }
        }
        
        internal static string PODCZASDIAGNOSTYKIWYSTAPILYBLEDY {
            get {
                return ResourceManager.GetString("PODCZASDIAGNOSTYKIWYSTAPILYBLEDY", resourceCulture);
            }
        }
        
        internal static string WConnectionStringu0BrakujeElementuDataSource {
            get {
                return ResourceManager.GetString("WConnectionStringu0BrakujeElementuDataSource", resourceCulture);
            }
        }
        
        internal static string WConnectionStringu0BrakujeElementuInitialCatalog {
            get {
                return ResourceManager.GetString("WConnectionStringu0BrakujeElementuInitialCatalog", resourceCulture);
            }
        }
        
        internal static string WConnectionStringu0BrakujeElementuPassword {
            get {
                return ResourceManager.GetString("WConnectionStringu0BrakujeElementuPassword", resourceCulture);
            }
        }
        
        internal static string WConnectionStringu0BrakujeElementuUserId {
            get {
                return ResourceManager.GetString("WConnectionStringu0BrakujeElementuUserId", resourceCulture);
            }
        }
    }
}

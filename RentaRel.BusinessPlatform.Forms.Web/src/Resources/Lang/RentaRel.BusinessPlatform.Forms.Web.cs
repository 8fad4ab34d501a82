#pragma warning disable 1591

namespace RentaRel.BusinessPlatform.Forms.Web.Resources.Lang {
    
    
    /// <summary>
    ///   Klasa zasobu wymagająca określania typu.
    /// </summary>
    // Klasa wygenerowana automatycznie przez klasę StronglyTypedResourceBuilder
    // dzięki narzędziu takiemu jak ResGen lub Visual Studio.
    // Aby dodać lub usunąć element członkowski, edytuj plik zasobu ResX, a następnie
    // ponownie uruchom narzędzie ResGen z opcją /str lub ponownie utwórz projekt Visual Studio.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class FormsWeb {
        
        /// <summary>
        /// Created on first use of ResourceManager and then reused for every lookup in this class.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Stays null unless Culture is set. A null culture makes each lookup use the current
        /// thread's CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal FormsWeb() {
        }

        /// <summary>
        ///   Zwraca buforowane wystąpienie ResourceManager używane przez tę klasę.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The null check is not locked. Two threads may each build a manager on first use;
                // the last one assigned is kept, and both resolve the same resources.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded .resources name built from the ResX
                    // file. If the two differ, every property below fails at lookup time.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RentaRel.BusinessPlatform.Forms.Web.Resources.Lang.FormsWeb", typeof(FormsWeb).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Zastępuje bieżącą właściwość CurrentUICulture bieżącego wątku dla wszystkich
        ///   przypadków przeszukiwania zasobów przy użyciu tej klasy zasobu wymagającej określania typu.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                // Null means lookups follow the calling thread's UI culture.
                return resourceCulture;
            }
            set {
                // Setting this changes the culture for every caller in the process, not just the
                // current request, because the field is static.
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do &quot;Usługa uwierzytelniania oferowana przez klasę AppSingleton nie implementuje wymaganego interfejsu &apos;{0}&apos;&quot;.
        /// </summary>
        internal static string AppSingletonNieImplementujeWymaganegoInterfejsuIUserManager {
            get {
                // Formatted with one argument, the name of the required interface, in place of
                // {0}.
                return ResourceManager.GetString("AppSingletonNieImplementujeWymaganegoInterfejsuIUserManager", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Należy poprawić zapis nazwy pliku. Zapis niepoprawny: .
        /// </summary>
        internal static string BadFilename {
            get {
                // Fetched from the resource set for resourceCulture. Callers get null if the key
                // is missing from every resource set in the fallback chain.
                return ResourceManager.GetString("BadFilename", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Bez nazwy.
        /// </summary>
        internal static string BezNazwy {
            get {
                // Used by the download handler as the file name when the record holds no name.
                return ResourceManager.GetString("BezNazwy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd.
        /// </summary>
        internal static string Blad {
            get {
                return ResourceManager.GetString("Blad", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił błąd konfiguracji, nie można utworzyć instancji: {0}.
        /// </summary>
        internal static string BladKonfiguracjiNieMoznaUtworzycInstancjiForm {
            get {
                // Takes one format argument, the instance that could not be created.
                return ResourceManager.GetString("BladKonfiguracjiNieMoznaUtworzycInstancjiForm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd podczas generowania podglądu pliku.
        /// </summary>
        internal static string BladPodczasGenerowaniaPodgladuPliku {
            get {
                // Shown by the preview handler when TIFF conversion throws.
                return ResourceManager.GetString("BladPodczasGenerowaniaPodgladuPliku", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd podczas walidacji kontrolki.
        /// </summary>
        internal static string BladWalidacjiKontrolki {
            get {
                return ResourceManager.GetString("BladWalidacjiKontrolki", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błędy walidacji formuły.
        /// </summary>
        internal static string BledyWalidacjiFormuly {
            get {
                return ResourceManager.GetString("BledyWalidacjiFormuly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Brak dokumentu do podgadu.
        /// </summary>
        internal static string BrakDokumentuDoPodgadu {
            get {
                // Shown by the preview handler when the record has no binary data and the request
                // gives no EmptyText.
                return ResourceManager.GetString("BrakDokumentuDoPodgadu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Brak wystarczającej ilości wierzchołków w łańcuchu.
        /// </summary>
        internal static string BrakWystarczajacejIlosciNodow {
            get {
                return ResourceManager.GetString("BrakWystarczajacejIlosciNodow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Proces walidacji danych w kontrolce ControlValidationSummary - Jeszcze się nie zakończył ponieważ właściwość wywołującej kontrolki - Jest równa null.
        ///Nie można kontynuować walidacji kontrolki..
        /// </summary>
        internal static string ControlValidationSummaryFormDataValidationPreCompletedTheCallingControlPropertyIsNullValidationForTheControlCanNotBeContinued {
            get {
                // The key is split across two literals only for line length. The joined value must
                // equal the ResX key exactly.
                return ResourceManager.GetString("ControlValidationSummaryFormDataValidationPreCompletedTheCallingControlPropertyIsNullV" +
                        "alidationForTheControlCanNotBeContinued", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Dane zostały zmodyfikowane.
        /// </summary>
        internal static string DataModifiedDeafultMessage {
            get {
                return ResourceManager.GetString("DataModifiedDeafultMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Data w relacji musi znajdować się w zakresie od 0 do 1.
        /// </summary>
        internal static string DataMusiZnajdowacSieWZakresieOd0do1 {
            get {
                return ResourceManager.GetString("DataMusiZnajdowacSieWZakresieOd0do1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Element formularza.
        /// </summary>
        internal static string ElementFormularza {
            get {
                return ResourceManager.GetString("ElementFormularza", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Id formularza.
        /// </summary>
        internal static string FormId {
            get {
                return ResourceManager.GetString("FormId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Formularz i podformularz muszą być na takiej samej strukturze danych: {0} {1}.
        /// </summary>
        internal static string FormularzIPodformularzMuszaBycNaTakiejSamejStrukturzeDanych01 {
            get {
                // Takes two format arguments, {0} and {1}.
                return ResourceManager.GetString("FormularzIPodformularzMuszaBycNaTakiejSamejStrukturzeDanych01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Generacja obiektów web z definicji formularza: {0}.
        /// </summary>
        internal static string GeneracjaObiektowWebZDefinicjiFormularza0 {
            get {
                // Takes one format argument, {0}.
                return ResourceManager.GetString("GeneracjaObiektowWebZDefinicjiFormularza0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie udał się pobrać listy ze źródła danych: {0}.
        /// </summary>
        internal static string GetListNieUdaloSiePobracListyZrodloDanych0 {
            get {
                // Takes one format argument, {0}, the data source.
                return ResourceManager.GetString("GetListNieUdaloSiePobracListyZrodloDanych0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Kontener o nazwie {0} nie został odnaleziony.
        /// </summary>
        internal static string KontenerONazwie0NieZostalOdnaleziony {
            get {
                // Takes one format argument, {0}, the container name.
                return ResourceManager.GetString("KontenerONazwie0NieZostalOdnaleziony", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Kontrolka {0} nie została odnaleziona na formularzu.
        /// </summary>
        internal static string Kontrolka0NieZostalaZnalezionaNaFormularzu {
            get {
                // Takes one format argument, {0}, the control name.
                return ResourceManager.GetString("Kontrolka0NieZostalaZnalezionaNaFormularzu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd podczas inicjalizacji danych kontrolki słownikowej.
        /// </summary>
        internal static string KontrolkaDictionaryComboBoxBladPodczasInicjalizacjiDanychKontrolki {
            get {
                return ResourceManager.GetString("KontrolkaDictionaryComboBoxBladPodczasInicjalizacjiDanychKontrolki", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd podczas próby przypisania wartości kontrolce słownikowej o identyfikatorze: {0}.
        /// </summary>
        internal static string KontrolkaDictionaryComboBoxBladPodczasPrzypisaniaKontrolceWartosci {
            get {
                // Takes one format argument, {0}, the control identifier.
                return ResourceManager.GetString("KontrolkaDictionaryComboBoxBladPodczasPrzypisaniaKontrolceWartosci", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie można uzyskać wartości dla kontrolki słownikowej ponieważ DataItem jest null.
        /// </summary>
        internal static string KontrolkaDictionaryComboBoxNieprawidloweZrodloDanych {
            get {
                return ResourceManager.GetString("KontrolkaDictionaryComboBoxNieprawidloweZrodloDanych", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Kontrolka: {0} ma nieprawidłową wartość.
        ///Skala: {1}
        ///Precyzja {2}
        ///Wartość {3}.
        /// </summary>
        internal static string KontrolkaMaNieprawidlowaWartoscScala0Precyzja1WartoscMaksymalna2 {
            get {
                // The message text uses placeholders {0} to {3}, so callers must pass four
                // arguments.
                return ResourceManager.GetString("KontrolkaMaNieprawidlowaWartoscScala0Precyzja1WartoscMaksymalna2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Kontrolka: {0} wczytany element o identyfikatorze: {1} nie istnieje w kolekcji słownikowej: {3}.
        /// </summary>
        internal static string KontrolkaSlownikowa0WczytanyElementOIdentyfikatorze1NieIstniejeWkolekcjiSlownikowej {
            get {
                // The message text uses {0}, {1} and {3}. string.Format needs at least four
                // arguments here, or it throws a FormatException.
                return ResourceManager.GetString("KontrolkaSlownikowa0WczytanyElementOIdentyfikatorze1NieIstniejeWkolekcjiSlownikowej", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Kontrolka wyboru {0} pliku nie może być osadzona w kontenerze asynchronicznym.
        /// </summary>
        internal static string KontrolkaWyboru0PlikuNieMozeBycOsadzonaWKontenerzeAsynchronicznym {
            get {
                // Takes one format argument, {0}, the control name.
                return ResourceManager.GetString("KontrolkaWyboru0PlikuNieMozeBycOsadzonaWKontenerzeAsynchronicznym", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Lista jest jednoelementowa, nie można dodać kolejnego elementu.
        /// </summary>
        internal static string ListaJestJednoElementowaNieMoznaDodacKolejnegoElementu {
            get {
                return ResourceManager.GetString("ListaJestJednoElementowaNieMoznaDodacKolejnegoElementu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Maksymalna ilość znaków i ilość znaków po przecinku pola: {0} nie zgadza się z wartością w bazie..
        /// </summary>
        internal static string MaksymalnaIloscZnakowIIloscZnakowPoPrzecinkuPola0NieZgadzaSieZWartosciaWBazie {
            get {
                // Takes one format argument, {0}, the field name.
                return ResourceManager.GetString("MaksymalnaIloscZnakowIIloscZnakowPoPrzecinkuPola0NieZgadzaSieZWartosciaWBazie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Maska o nazwie: {0} nie została znaleziona.
        /// </summary>
        internal static string MaskaONazwie0NieZostalaZnaleziona {
            get {
                // Takes one format argument, {0}, the mask name.
                return ResourceManager.GetString("MaskaONazwie0NieZostalaZnaleziona", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nastąpiła próba zapisu pola relacyjnego przez nieuprawnionego użytkownika.
        ///Biblioteka: {0}
        ///Elementy z identyfikatorami: {1}
        ///Kryterium wyszukiwania: {2}
        ///Kolekcja instancji relacyjnego znajdującego się na formularzu: {3}.
        /// </summary>
        internal static string NastapilaProbaZapisuPolaRelacyjnegoPrzezNieuprawnionegoUzytkownika {
            get {
                // The message text uses placeholders {0} to {3}, so callers must pass four
                // arguments.
                return ResourceManager.GetString("NastapilaProbaZapisuPolaRelacyjnegoPrzezNieuprawnionegoUzytkownika", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie.
        /// </summary>
        internal static string Nie {
            get {
                return ResourceManager.GetString("Nie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie określono listy, jaką ma być wyświetlana.
        /// </summary>
        internal static string NieOkreslonoListyJakaMaBycWyswietlana {
            get {
                return ResourceManager.GetString("NieOkreslonoListyJakaMaBycWyswietlana", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Niepoprawna wartość parametru {0}.
        /// </summary>
        internal static string NiepoprawnaWartoscParametru0 {
            get {
                // Used by the download handler with the parameter name, for example "StructureId".
                return ResourceManager.GetString("NiepoprawnaWartoscParametru0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Niepoprawnie utworzona walidacja dynamiczna: {0}, nie została wykonana..
        /// </summary>
        internal static string NiepoprawnieUtworzonaWalidacjaDynamiczna0NieZostalaWykonana {
            get {
                // Takes one format argument, {0}.
                return ResourceManager.GetString("NiepoprawnieUtworzonaWalidacjaDynamiczna0NieZostalaWykonana", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nieprawidłowy format czasu.
        /// </summary>
        internal static string NieprawidlowyFormatCzasu {
            get {
                return ResourceManager.GetString("NieprawidlowyFormatCzasu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nieprawidłowy format daty.
        /// </summary>
        internal static string NieprawidlowyFormatDaty {
            get {
                return ResourceManager.GetString("NieprawidlowyFormatDaty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nieprawidłowy format daty lub godziny.
        /// </summary>
        internal static string NieprawidlowyFormatDatyLubGodziny {
            get {
                return ResourceManager.GetString("NieprawidlowyFormatDatyLubGodziny", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Niewłaściwe osadzenie elementów formularza.
        /// </summary>
        internal static string NiewlasciweOsadzenieElementowFormularza {
            get {
                return ResourceManager.GetString("NiewlasciweOsadzenieElementowFormularza", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nieznany.
        /// </summary>
        internal static string Nieznany {
            get {
                return ResourceManager.GetString("Nieznany", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Brak.
        /// </summary>
        internal static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Oryginalna nazwa pliku zawiera nieprawidłowe znaki: {0}.
        /// </summary>
        internal static string OryginalnaNazwaPlikuZawieraNieprawidloweZnaki0 {
            get {
                // Takes one format argument, {0}.
                return ResourceManager.GetString("OryginalnaNazwaPlikuZawieraNieprawidloweZnaki0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Parametr {0} istnieje na liście parametrów formularza.
        /// </summary>
        internal static string Parametr0IstniejeNaLiscieParametrowFormularza {
            get {
                // Takes one format argument, {0}, the parameter name.
                return ResourceManager.GetString("Parametr0IstniejeNaLiscieParametrowFormularza", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Plik nie został przesłany.
        /// </summary>
        internal static string PlikNieZostalPrzeslany {
            get {
                return ResourceManager.GetString("PlikNieZostalPrzeslany", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Podany indeks kontrolki wykracza poza zakres  kolekcji.
        /// </summary>
        internal static string PodanyIndeksKontrolkiWykraczaPozaZakresKolekcji {
            get {
                // Thrown by MainFormHelper when the control index falls outside the list of
                // matching controls.
                return ResourceManager.GetString("PodanyIndeksKontrolkiWykraczaPozaZakresKolekcji", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Przycisk akcji.
        /// </summary>
        internal static string PrzyciskAkcji {
            get {
                return ResourceManager.GetString("PrzyciskAkcji", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Podformularz.
        /// </summary>
        internal static string Subform {
            get {
                return ResourceManager.GetString("Subform", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Id podformularza.
        /// </summary>
        internal static string SubformId {
            get {
                return ResourceManager.GetString("SubformId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Tak.
        /// </summary>
        internal static string Tak {
            get {
                return ResourceManager.GetString("Tak", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Podany tekst jest za długi.
        /// </summary>
        internal static string TextEnteredExceedsMaximumLength {
            get {
                return ResourceManager.GetString("TextEnteredExceedsMaximumLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Formularz posiada nieprawidłową liczbę kolumn, maksymalna poprawna liczba kolumn wynosi 64.
        /// </summary>
        internal static string TheFormHasAnInvalidNumberOfColumns {
            get {
                // The limit of 64 columns appears only in the message text; this class does not
                // enforce it.
                return ResourceManager.GetString("TheFormHasAnInvalidNumberOfColumns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Tryb struktury danych podformularza: {0} nie zgadza się z trybem formularza: {1}.
        /// </summary>
        internal static string TrybStrukturyDanychPodformularza0NieZgadzaSieZTrybemFormularza1 {
            get {
                // Takes two format arguments, {0} and {1}, the two modes.
                return ResourceManager.GetString("TrybStrukturyDanychPodformularza0NieZgadzaSieZTrybemFormularza1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Typ danych nie wspierany: .
        /// </summary>
        internal static string TypDanychNieWspierany {
            get {
                return ResourceManager.GetString("TypDanychNieWspierany", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Unikalny identyfikator GUID powinien składac się z 32 cyfr rozdzielonych 4 kreskami (XXXXXXXX-XXX-XXX-XXX-XXXXXXXXXXX).
        /// </summary>
        internal static string UnikalnyIdentyfikatorGUIDPowinienSkladacSieZ32CyfrRozdzielonych4KreskamiXxxxxxxxXxxxXxxxXxxxXxxxxxxxxxxx {
            get {
                // The key is split across two literals only for line length. The joined value must
                // equal the ResX key exactly.
                return ResourceManager.GetString("UnikalnyIdentyfikatorGUIDPowinienSkladacSieZ32CyfrRozdzielonych4KreskamiXxxxxxxxXxxxXx" +
                        "xxXxxxXxxxxxxxxxxx", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wartość musi zawierać się w dopuszczalnym zakresie: {0} - {1}.
        /// </summary>
        internal static string WartoscMusiZawieracSieWDopuszczalnymZakresie01 {
            get {
                // Takes two format arguments, {0} and {1}, the lower and upper bounds.
                return ResourceManager.GetString("WartoscMusiZawieracSieWDopuszczalnymZakresie01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił błąd podczas przesyłania pliku, prawdopodobnie jego rozmiar przekracza możliwości Twojej przeglądarki..
        /// </summary>
        internal static string WystapilBladPodczasPrzesylaniaPlikuPrawdopodobnieJegoRozmiarPrzekraczaMozliwosciTwojejPrzegladarki {
            get {
                return ResourceManager.GetString("WystapilBladPodczasPrzesylaniaPlikuPrawdopodobnieJegoRozmiarPrzekraczaMozliwosciTwojejPrzegladarki", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił błąd podczas przetwarzania obrazka TIFF.
        /// </summary>
        internal static string WystapilBladPodczasPrzetwarzaniaObrazkaTIFF {
            get {
                // Logged by the preview handler together with the exception raised during TIFF
                // conversion.
                return ResourceManager.GetString("WystapilBladPodczasPrzetwarzaniaObrazkaTIFF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił błąd podczas walidacji definicji formularza.
        /// </summary>
        internal static string WystapilBladPodczasWalidacjiDefinicjiFormularza {
            get {
                return ResourceManager.GetString("WystapilBladPodczasWalidacjiDefinicjiFormularza", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił błąd przy generacji obiektów WEB z definicji formularza.
        /// </summary>
        internal static string WystapilBladPrzyGeneracjiObiektowWebZDefinicjiFormularza {
            get {
                return ResourceManager.GetString("WystapilBladPrzyGeneracjiObiektowWebZDefinicjiFormularza", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił wyjątek podczas obsługi zapytania.
        /// </summary>
        internal static string WystapilWyjatekPodczasObslugiZapytania {
            get {
                return ResourceManager.GetString("WystapilWyjatekPodczasObslugiZapytania", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Zapisz element by móc dodawać elementy listy.
        /// </summary>
        internal static string ZapiszElementByMocDodawacElementyListy {
            get {
                return ResourceManager.GetString("ZapiszElementByMocDodawacElementyListy", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591

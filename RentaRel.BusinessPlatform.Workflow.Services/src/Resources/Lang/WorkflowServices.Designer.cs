namespace RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang {
    /// <summary>
    ///   Klasa zasobów z czasem wykonywania i ścisłym typem do wyszukiwania lokalizowanych ciągów itp.
    /// </summary>
    // Ta klasa została automatycznie wygenerowana za pomocą narzędzia StronglyTypedResourceBuilder
    // klasa za pomocą narzędzia takiego jak ResGen lub Visual Studio.
    // Aby dodać lub usunąć składową, edytuj plik ResX, a następnie ponownie uruchom narzędzie ResGen
    // z opcją /str lub ponownie utwórz projekt VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class WorkflowServices {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal WorkflowServices() {
        }
        
        /// <summary>
        ///   Zwraca buforowane wystąpienie klasy ResourceManager używane przez tę klasę.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang.WorkflowServices", typeof(WorkflowServices).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Zastępuje bieżącą właściwość CurrentUICulture bieżącego wątku dla wszystkich
        ///   przypadków przeszukiwania zasobów za pomocą tej klasy zasobów z silnym typem.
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
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Adres hosta &apos;0&apos;.
        /// </summary>
        internal static string AdresHosta0 {
            get {
                return ResourceManager.GetString("AdresHosta0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie skonfigurowano adresu hosta.
        /// </summary>
        internal static string AdresHostaNieZostalSkonfigurowany {
            get {
                return ResourceManager.GetString("AdresHostaNieZostalSkonfigurowany", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Adres nasłuchiwania &apos;0&apos;.
        /// </summary>
        internal static string AdresNasluchiwania0 {
            get {
                return ResourceManager.GetString("AdresNasluchiwania0", resourceCulture);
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
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd podczas obsługi zadania akcji użytkownika.
        /// </summary>
        internal static string BladPodczasObslugiZadaniaAkcjiUzytkownika {
            get {
                return ResourceManager.GetString("BladPodczasObslugiZadaniaAkcjiUzytkownika", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd podczas pobierania listy procesów.
        /// </summary>
        internal static string BladPodczasPobieraniaListyProcesow {
            get {
                return ResourceManager.GetString("BladPodczasPobieraniaListyProcesow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd podczas pobierania statusu procesu.
        /// </summary>
        internal static string BladPodczasPobieraniaStatusuProcesu {
            get {
                return ResourceManager.GetString("BladPodczasPobieraniaStatusuProcesu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd podczas pobierania ticketu akcji użytkownika. Decyzja podjęcia którejkolwiek akcji została prawdopodobnie podjęta przez inego użytkownika dlatego zostałeś poproszony o bieżącą listę akcji.
        /// </summary>
        internal static string BladPodczasPobieraniaTicketuAkcjiUzytkownika {
            get {
                return ResourceManager.GetString("BladPodczasPobieraniaTicketuAkcjiUzytkownika", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd podczas pobierania wersji definicji procesu.
        /// </summary>
        internal static string BladPodczasPobieraniaWersjiDefinicjiProcesu {
            get {
                return ResourceManager.GetString("BladPodczasPobieraniaWersjiDefinicjiProcesu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił błąd podczas pobierania wyjątku w procesie.
        /// </summary>
        internal static string BladPodczasPobieraniaWyjatkuWProcesie {
            get {
                return ResourceManager.GetString("BladPodczasPobieraniaWyjatkuWProcesie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd podczas sprawdzania listy procesów.
        /// </summary>
        internal static string BladPodczasSprawdzaniaListyProcesow {
            get {
                return ResourceManager.GetString("BladPodczasSprawdzaniaListyProcesow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd podczas tworzenia instancji procesu: &apos;0&apos;.
        /// </summary>
        internal static string BladPodczasTworzeniaInstancjiProcesu0 {
            get {
                return ResourceManager.GetString("BladPodczasTworzeniaInstancjiProcesu0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd podczas tworzenia podprocesu asynchronicznego.
        /// </summary>
        internal static string BladPodczasTworzeniaPodprocesuAsynchronicznego {
            get {
                return ResourceManager.GetString("BladPodczasTworzeniaPodprocesuAsynchronicznego", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd podczas wykonania procesu (0) użytkownika 1.
        /// </summary>
        internal static string BladPodczasWykonaniaProcesu0Uzytkownik1 {
            get {
                return ResourceManager.GetString("BladPodczasWykonaniaProcesu0Uzytkownik1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd przy aktualizacji statusu klienta.
        /// </summary>
        internal static string BladPrzyAktualizacjiStatusuKlienta {
            get {
                return ResourceManager.GetString("BladPrzyAktualizacjiStatusuKlienta", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd przy wczytywaniu aktywacji do wykonania.
        /// </summary>
        internal static string BladPrzyWczytywaniuAktywacjiDoWykonania {
            get {
                return ResourceManager.GetString("BladPrzyWczytywaniuAktywacjiDoWykonania", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd wzbudzenia procesu od Id: &apos;0&apos;.
        /// </summary>
        internal static string BladWzbudzeniaProcesuOdId0 {
            get {
                return ResourceManager.GetString("BladWzbudzeniaProcesuOdId0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Brak adresu do usługi.
        /// </summary>
        internal static string BrakAdresuUslugi {
            get {
                return ResourceManager.GetString("BrakAdresuUslugi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Oczekiwanie na obsługę komponentu: &apos;{0}&apos; urządzenia: &apos;{1}&apos;, minął czas oczekiwania.
        ///Wartość czasu oczekiwania z konfiguracji: {2}ms, LastHeartBeat: {3}..
        /// </summary>
        internal static string ClientToServiceHostProxy_HandleHbTimeoutMessage {
            get {
                return ResourceManager.GetString("ClientToServiceHostProxy_HandleHbTimeoutMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Pochodzącej z: &apos;{0}&apos;, nazwa komponentu:: &apos;{1}&apos;, id instancji: &apos;{2}&apos;..
        /// </summary>
        internal static string ClientToServiceHostProxy_NotifyHeartBeatDevice {
            get {
                return ResourceManager.GetString("ClientToServiceHostProxy_NotifyHeartBeatDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Upłynął czas oczekiwania na dane diagnostyczne komponentu: {0}.
        /// </summary>
        internal static string ComponentsDiagnosticRequestMessageHandlerHandleUplynalCzasOczekiwaniaNaDaneDiagnostyczneKomponentu0 {
            get {
                return ResourceManager.GetString("ComponentsDiagnosticRequestMessageHandlerHandleUplynalCzasOczekiwaniaNaDaneDiagnosty" +
                        "czneKomponentu0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Pusta lista klientów usługi.
        /// </summary>
        internal static string EmptyServiceClientList {
            get {
                return ResourceManager.GetString("EmptyServiceClientList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Zarejestrowano komponent {0}, adres {1}, instancja: {2}.
        /// </summary>
        internal static string HeartBeatComponentsDeviceHandleRegisterComponentMessageZarejestrowanoKomponent012 {
            get {
                return ResourceManager.GetString("HeartBeatComponentsDeviceHandleRegisterComponentMessageZarejestrowanoKomponent012", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wyrejestrowano komponent {0}, adres {1}, instancja: {2}.
        /// </summary>
        internal static string HeartBeatComponentsDeviceHandleUnregisterComponentMessageOdrejestrowanoKomponent012 {
            get {
                return ResourceManager.GetString("HeartBeatComponentsDeviceHandleUnregisterComponentMessageOdrejestrowanoKomponent012", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Brak połączenia z komponentem: {0}, urządzenia: {1}, instancji {2}..
        /// </summary>
        internal static string HeartBeatComponentsDeviceSendHeartBeatTimeoutBrakPolaczeniaZKomponentem012 {
            get {
                return ResourceManager.GetString("HeartBeatComponentsDeviceSendHeartBeatTimeoutBrakPolaczeniaZKomponentem012", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Na elemencie danych o id &apos;{0}&apos; dla struktury danych &apos;{1}&apos; działa więcej niż jeden proces..
        /// </summary>
        internal static string NaElemencieDanychOId0DlaStrukturyDanych1DzialaWiecejNizJedenProces {
            get {
                return ResourceManager.GetString("NaElemencieDanychOId0DlaStrukturyDanych1DzialaWiecejNizJedenProces", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Na elemencie danych o id &apos;{0}&apos; dla struktury danych &apos;{1}&apos; działa więcej niż jeden proces o wersji &apos;{2}&apos;..
        /// </summary>
        internal static string NaElemencieDanychOId0DlaStrukturyDanych1DzialaWiecejNizJedenProcesOWersji2 {
            get {
                return ResourceManager.GetString("NaElemencieDanychOId0DlaStrukturyDanych1DzialaWiecejNizJedenProcesOWersji2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Na formularzu o id &apos;{0}&apos; nie działa żaden proces.
        /// </summary>
        internal static string NaFormularzuOId0 {
            get {
                return ResourceManager.GetString("NaFormularzuOId0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie można pobrać informacji o metodzie &apos;{0}&apos; dla usługi &apos;{1}&apos;. Sprawdź czy usługa jest z osiągalna oraz czy taka metoda istnieje lub skontaktuj się z administratorem..
        /// </summary>
        internal static string NieMoznaPobracInformacjiOMetodzie0SprawdzCzyUsluga1JestZOsiagalnaOrazCzyTakaMetodaIstnieje {
            get {
                return ResourceManager.GetString("NieMoznaPobracInformacjiOMetodzie0SprawdzCzyUsluga1JestZOsiagalnaOrazCzyTakaMetodaIst" +
                        "nieje", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie można połączyć się z serwisem hosta.
        /// </summary>
        internal static string NieMoznaPolaczycSieZServiceHost {
            get {
                return ResourceManager.GetString("NieMoznaPolaczycSieZServiceHost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie można załadować stanu procesu.
        /// </summary>
        internal static string NieMoznaZaladowacStanuProcesu {
            get {
                return ResourceManager.GetString("NieMoznaZaladowacStanuProcesu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Niepoprawny adres usługi: &apos;0&apos;..
        /// </summary>
        internal static string NieprawidlowyAdresUslugi {
            get {
                return ResourceManager.GetString("NieprawidlowyAdresUslugi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Niepoprawny port usługi: &apos;0&apos;..
        /// </summary>
        internal static string NieprawidlowyPortUslugi {
            get {
                return ResourceManager.GetString("NieprawidlowyPortUslugi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie udało się automatyczne przerwanie procesu o id instancji: &apos;{0}&apos; wynikające z nieistniejącego stanu w definicji ze snapshota o id: &apos;{1}&apos;..
        /// </summary>
        internal static string NieUdaloSieAutomatycznePrzerwanieProcesuOIdInstancji0WynikajaceZNieistniejacegoStanuWDefinicjiZeSnapShotaOId1 {
            get {
                return ResourceManager.GetString("NieUdaloSieAutomatycznePrzerwanieProcesuOIdInstancji0WynikajaceZNieistniejacegoStanuWD" +
                        "efinicjiZeSnapShotaOId1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie udało się automatyczne przerwanie procesu o id instancji: &apos;{0}&apos; wynikające z niepoprawnej definicje procesu w snapshocie o id: &apos;{1}&apos;..
        /// </summary>
        internal static string NieUdaloSieAutomatycznePrzerwanieProcesuOIdInstancji0WynikajaceZNiepoprawnejDefinicjeProcesuWSnapshocieOId1 {
            get {
                return ResourceManager.GetString("NieUdaloSieAutomatycznePrzerwanieProcesuOIdInstancji0WynikajaceZNiepoprawnejDefinicjeP" +
                        "rocesuWSnapshocieOId1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie udało się pobrać ticketu dla procesu; Operacja oraz informacje dodatkowe: {0}.
        /// </summary>
        internal static string NieUdaloSiePobracTicketuDlaProcesu {
            get {
                return ResourceManager.GetString("NieUdaloSiePobracTicketuDlaProcesu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie udało się uruchomić procesu obsługi błędu dla instacji &apos;{0}&apos;, idSnapshotu &apos;{1}&apos;, proces obsługi błedu &apos;{2}&apos;, o id instancji &apos;{3}&apos;.
        /// </summary>
        internal static string NieUdaloSieUruchomicProcesuObslugiBleduDlaInstacji0IdSnapshotu1ProcesObslugiBledu2OIdInstancji3 {
            get {
                return ResourceManager.GetString("NieUdaloSieUruchomicProcesuObslugiBleduDlaInstacji0IdSnapshotu1ProcesObslugiBledu2OIdIn" +
                        "stancji3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie udało się założyć Lock&apos;a na wybranym tasku, task jest w statusie &apos;{0}&apos;.
        /// </summary>
        internal static string NieUdaloSieZalozycLockANaWybranymTaskuTaskJestWStatusie0 {
            get {
                return ResourceManager.GetString("NieUdaloSieZalozycLockANaWybranymTaskuTaskJestWStatusie0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie udało się założyć Lock&apos;a na wybranym tasku, task jest zalockowany przez: &apos;{0}&apos;.
        /// </summary>
        internal static string NieUdaloSieZalozycLockANaWybranymTaskuTaskJestZalockowanyPrzez01 {
            get {
                return ResourceManager.GetString("NieUdaloSieZalozycLockANaWybranymTaskuTaskJestZalockowanyPrzez01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Operacja przed wznowieniem: &apos;{0}&apos;.
        /// </summary>
        internal static string OperacjaPrzedWznowieniem0 {
            get {
                return ResourceManager.GetString("OperacjaPrzedWznowieniem0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd przy wczytywaniu zadań do wykonania.
        /// </summary>
        internal static string PersistedTasksInitializatioServiceEnqueuePersistedTasksBladPrzyWczytywaniuZadanDoWykonania {
            get {
                return ResourceManager.GetString("PersistedTasksInitializatioServiceEnqueuePersistedTasksBladPrzyWczytywaniuZadanDoWyko" +
                        "nania", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Podczas wykonywania operacji {0} na procesie o id instancji {1} wystąpił nieobsłużony błąd {2}.
        /// </summary>
        internal static string PodczasWykonywaniaOperacji0NaProcesieOId1WystapilNieobsluzonyBlad2 {
            get {
                return ResourceManager.GetString("PodczasWykonywaniaOperacji0NaProcesieOId1WystapilNieobsluzonyBlad2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Podczas operacji {0} na procesie o id instancji {1}  wystąpił obsłużony błąd {2}.
        /// </summary>
        internal static string PodczasWykonywaniaOperacji0NaProcesieOId1WystapilObsluzonyBlad2 {
            get {
                return ResourceManager.GetString("PodczasWykonywaniaOperacji0NaProcesieOId1WystapilObsluzonyBlad2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Proces {0} przechodzi w Idle na operacji {1}.
        /// </summary>
        internal static string Proces0PrzeszedlWStanIdleNaOperacji1 {
            get {
                return ResourceManager.GetString("Proces0PrzeszedlWStanIdleNaOperacji1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Proces {0} został całkowicie usunięty przez użytkownika {1}.
        /// </summary>
        internal static string Proces0ZostalCalkowicieUsunietyPrzezUzytkownika1 {
            get {
                return ResourceManager.GetString("Proces0ZostalCalkowicieUsunietyPrzezUzytkownika1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Proces {0} został ręcznie zatrzymany na operacji: {1}.
        /// </summary>
        internal static string Proces0ZostalRecznieZatrzynanyNaOperacji1 {
            get {
                return ResourceManager.GetString("Proces0ZostalRecznieZatrzynanyNaOperacji1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Proces {0} został uruchomiony.
        /// </summary>
        internal static string Proces0ZostalUruchomiony {
            get {
                return ResourceManager.GetString("Proces0ZostalUruchomiony", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Proces {0} został wzbudzony na operacji: &apos;{1}&apos; wyzwalaczem {2}.
        /// </summary>
        internal static string Proces0ZostalWzbudzonyNaOperacji1Wyzwalacz2 {
            get {
                return ResourceManager.GetString("Proces0ZostalWzbudzonyNaOperacji1Wyzwalacz2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Proces „{0}” został wznowiony od operacji: {1} przez użytkownika o id: {2}, 3.
        /// </summary>
        internal static string Proces0ZostalWznowionyOdOperacji1PrzezUzytkownikaOId23 {
            get {
                return ResourceManager.GetString("Proces0ZostalWznowionyOdOperacji1PrzezUzytkownikaOId23", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Proces „{0}” został wznowiony od początku przez użytkownika o id: {1}..
        /// </summary>
        internal static string Proces0ZostalWznowionyOdPoczatkuPrzezUzytkownikaOId1 {
            get {
                return ResourceManager.GetString("Proces0ZostalWznowionyOdPoczatkuPrzezUzytkownikaOId1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Proces {0} został zakończony.
        /// </summary>
        internal static string Proces0ZostalZakonczony {
            get {
                return ResourceManager.GetString("Proces0ZostalZakonczony", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nastąpiła automatyczna aktualizacja instancji procesu Id &apos;{0}&apos; do najnowszej wersji.
        /// </summary>
        internal static string Proces0ZostalZaktualizowanyDoNajnowszejWersjiPrzezUzytkownika {
            get {
                return ResourceManager.GetString("Proces0ZostalZaktualizowanyDoNajnowszejWersjiPrzezUzytkownika", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Proces „{0}” został zrestartowany zdefinicji procesu od początku przez użytkownika o id: {1}..
        /// </summary>
        internal static string Proces0ZostalZrestartowanyOdPoczatkuPrzezUzytkownikaOId1 {
            get {
                return ResourceManager.GetString("Proces0ZostalZrestartowanyOdPoczatkuPrzezUzytkownikaOId1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd podczas zamykania zadania {0}, dla procesu {1}..
        /// </summary>
        internal static string TaskCloseServiceCloseTaskCoreBladPodczasZamykaniaZadania0DlaProcesu1 {
            get {
                return ResourceManager.GetString("TaskCloseServiceCloseTaskCoreBladPodczasZamykaniaZadania0DlaProcesu1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił błąd podczas ponownego kolejkowania zadań.
        /// </summary>
        internal static string TaskMessageQueueServiceEnqueueTasksWystapilBladPodczasPonownegoKolejkowaniaZadan {
            get {
                return ResourceManager.GetString("TaskMessageQueueServiceEnqueueTasksWystapilBladPodczasPonownegoKolejkowaniaZadan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Podczas wykonywania zadania {0}, dla procesu {1}, wystąpił wyjątek: {2}..
        /// </summary>
        internal static string TaskMessageReportServiceReportTaskErrorBladPodczasWykonywaniaZadania0DlaProcesu12 {
            get {
                return ResourceManager.GetString("TaskMessageReportServiceReportTaskErrorBladPodczasWykonywaniaZadania0DlaProcesu12", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Istnieje już zadanie dla procesu: {0}, instancji: {1} i o id: {2}; Zadanie: {3}..
        /// </summary>
        internal static string TaskMessageServiceSendMessageIstniejeJuzZadanieDlaProcesu0 {
            get {
                return ResourceManager.GetString("TaskMessageServiceSendMessageIstniejeJuzZadanieDlaProcesu0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Uruchomiony.
        /// </summary>
        internal static string Uruchomiony {
            get {
                return ResourceManager.GetString("Uruchomiony", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Ustalona nazwa workera &apos;{0}&apos;.
        /// </summary>
        internal static string UstalonaNazwaWorkera0 {
            get {
                return ResourceManager.GetString("UstalonaNazwaWorkera0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do W danych aktywacyjnych procesu nie ma informacji o błędzie.
        /// </summary>
        internal static string WDanychAktywacyjnychProcesuNieMaInformacjiOBledzie {
            get {
                return ResourceManager.GetString("WDanychAktywacyjnychProcesuNieMaInformacjiOBledzie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił błąd podczas przetwarzania danych diagnostycznych pochodzących z komponentu: &apos;{0}&apos;.
        /// </summary>
        internal static string WorkerDiagnosticServiceHandleDiagnosticTargetWystapilBladPodczasPrzetwarzaniaDanychDiagnostycznychPochodzacychZKomponentu0 {
            get {
                return ResourceManager.GetString("WorkerDiagnosticServiceHandleDiagnosticTargetWystapilBladPodczasPrzetwarzaniaDanychDia" +
                        "gnostycznychPochodzacychZKomponentu0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd podczas tworzenia procesu użytkownik: {0}, aplikacja: {1}.
        /// </summary>
        internal static string WorkflowCommunicationCreateWorkflowBladPodczasTworzeniaProcesuUzytkownik0Aplikacja1 {
            get {
                return ResourceManager.GetString("WorkflowCommunicationCreateWorkflowBladPodczasTworzeniaProcesuUzytkownik0Aplikacja1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd podczas wzbudzania procesu użytkownik: {0}, aplikacja: {1}.
        /// </summary>
        internal static string WorkflowCommunicationSendUserActionToWorkflowBladPodczasWzbudzaniaProcesuUzytkownik0Aplikacja1 {
            get {
                return ResourceManager.GetString("WorkflowCommunicationSendUserActionToWorkflowBladPodczasWzbudzaniaProcesuUzytkownik0Apl" +
                        "ikacja1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nieprawidłowa wersja procesu.
        /// </summary>
        internal static string WorkflowCommunicationValidateWorkflowParametersNieprawidlowaWersjaProcesu {
            get {
                return ResourceManager.GetString("WorkflowCommunicationValidateWorkflowParametersNieprawidlowaWersjaProcesu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie znaleziono migawki (Snapshot) w procesie o id: &apos;{0}&apos;..
        /// </summary>
        internal static string WorkflowSnapshotServiceLoadSnapshotNieZnalezionoMigawkiSnapshotUProcesuOId {
            get {
                return ResourceManager.GetString("WorkflowSnapshotServiceLoadSnapshotNieZnalezionoMigawkiSnapshotUProcesuOId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do W procesie {0} wystąpił błąd; zostanie uchomiony proces obsługi błędu..
        /// </summary>
        internal static string WProcesie0WystapilBladZostalUchomionyProcesObslugiBledu {
            get {
                return ResourceManager.GetString("WProcesie0WystapilBladZostalUchomionyProcesObslugiBledu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wykonanie procesu {0} zostało zakończone na operacji: {1}.
        /// </summary>
        internal static string WykonanieProcesu0ZostaloZakonczoneNaOperacji1 {
            get {
                return ResourceManager.GetString("WykonanieProcesu0ZostaloZakonczoneNaOperacji1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wykonanie procesu o id &apos;{0}&apos; zostało przerwane.
        /// </summary>
        internal static string WykonanieProcesuOId0ZostaloPrzerwane {
            get {
                return ResourceManager.GetString("WykonanieProcesuOId0ZostaloPrzerwane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wykonanie procesu o id &apos;{0}&apos; zostało przerwane przez użytkownika o id &apos;{1}&apos;.
        /// </summary>
        internal static string WykonanieProcesuOId0ZostaloPrzerwanePrzezUzytkownikaOId1 {
            get {
                return ResourceManager.GetString("WykonanieProcesuOId0ZostaloPrzerwanePrzezUzytkownikaOId1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wykonanie procesu o id &apos;{0}&apos; zostało zatrzymane.
        /// </summary>
        internal static string WykonanieProcesuOId0ZostaloZatrzymane {
            get {
                return ResourceManager.GetString("WykonanieProcesuOId0ZostaloZatrzymane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wykonanie procesu o id &apos;{0}&apos; zostało zatrzymane przez użytkownika o id &apos;{1}&apos;.
        /// </summary>
        internal static string WykonanieProcesuOId0ZostaloZatrzymanePrzezUzytkownikaOId1 {
            get {
                return ResourceManager.GetString("WykonanieProcesuOId0ZostaloZatrzymanePrzezUzytkownikaOId1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił błąd podczas aktywacji procesu: &apos;{0}&apos;, id instancji: &apos;{1}&apos;, błąd &apos;{2}&apos;..
        /// </summary>
        internal static string WystapilBladPodczasAktywacjiProcesu0IdInstancji1Blad2 {
            get {
                return ResourceManager.GetString("WystapilBladPodczasAktywacjiProcesu0IdInstancji1Blad2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Szczegóły błędu: szczegóły komponentu: {0}, szczegóły usługi: {1}, szczegóły wyjątku: {2}.
        /// </summary>
        internal static string WystapilBladPodczasAktywacjiSzczegolyBledu {
            get {
                return ResourceManager.GetString("WystapilBladPodczasAktywacjiSzczegolyBledu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił błąd podczas monitorowania zadań i workerów.
        /// </summary>
        internal static string WystapilBladPodczasMonitorowaniaZadanIWorkerow {
            get {
                return ResourceManager.GetString("WystapilBladPodczasMonitorowaniaZadanIWorkerow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił błąd podczas kolejkowania zadania dla klienta z adresem &apos;{0}&apos; usługi &apos;{1}&apos;, ponieważ nie odnaleziono instancji o id &apos;{2}&apos;..
        /// </summary>
        internal static string WystapilBladPodczasProbyWzbudzeniaProcesuNieOdnalezionoInstancjiOIdO {
            get {
                return ResourceManager.GetString("WystapilBladPodczasProbyWzbudzeniaProcesuNieOdnalezionoInstancjiOIdO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił błąd podczas próby wzbudzenia procesu o id instancji: &apos;{0}&apos; snapshot nie zawiera bieżącego stanu w definicji procesu($CurrentState)..
        /// </summary>
        internal static string WystapilBladPodczasProbyWzbudzeniaProcesuOIdInstancji0SnapshotNieZawieraBiezacegoStanuWDefinicjiProcesu {
            get {
                return ResourceManager.GetString("WystapilBladPodczasProbyWzbudzeniaProcesuOIdInstancji0SnapshotNieZawieraBiezacegoStanuW" +
                        "DefinicjiProcesu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił błąd podczas próby wzbudzenia procesu o id instancji: &apos;{0}&apos; snapshot zawiera niepoprawna definicję procesu($CurrentState)..
        /// </summary>
        internal static string WystapilBladPodczasProbyWzbudzeniaProcesuOIdInstancji0SnapshotZawieraNiepoprawnaDefinicjeProcesu {
            get {
                return ResourceManager.GetString("WystapilBladPodczasProbyWzbudzeniaProcesuOIdInstancji0SnapshotZawieraNiepoprawnaDefinic" +
                        "jeProcesu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił błąd podczas tworzenia procesu do debugowania..
        /// </summary>
        internal static string WystapilBladPodczasTworzeniaProcesuDoDebugowania {
            get {
                return ResourceManager.GetString("WystapilBladPodczasTworzeniaProcesuDoDebugowania", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił błąd podczas wczytywania procesów, którym minął czas oczekiwania..
        /// </summary>
        internal static string WystapilBladPodczasWczytywaniaProcesowKtorymMinalCzasOczekiwania {
            get {
                return ResourceManager.GetString("WystapilBladPodczasWczytywaniaProcesowKtorymMinalCzasOczekiwania", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił błąd podczas wykonania HandlerA dla zadania &apos;{0}&apos;, Id &apos;{1}&apos;.
        /// </summary>
        internal static string WystapilBladPodczasWykonaniaHandlerADlaZadania0Id1 {
            get {
                return ResourceManager.GetString("WystapilBladPodczasWykonaniaHandlerADlaZadania0Id1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wstąpił błąd podczas zakładania Locka; Operacja oraz informacje dodatkowe: {0}.
        /// </summary>
        internal static string WystapilBladPodczasZakladaniaLocka {
            get {
                return ResourceManager.GetString("WystapilBladPodczasZakladaniaLocka", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił błąd podczas zapisywania danych trackingu procesu o id: {0}.
        /// </summary>
        internal static string WystapilBladPodczasZapisywaniaDanychTrackinguProcesuOId0 {
            get {
                return ResourceManager.GetString("WystapilBladPodczasZapisywaniaDanychTrackinguProcesuOId0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpił problem podczas pobierania danych trackingu.
        /// </summary>
        internal static string WystapilProblemPodczasPobieraniaDanychTrackingu {
            get {
                return ResourceManager.GetString("WystapilProblemPodczasPobieraniaDanychTrackingu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wywołanie usługi sieciowej zwróciło błąd; Adres: &apos;{0}&apos;, Metoda: &apos;{1}&apos;.
        /// </summary>
        internal static string WywolanieUslugiSieciowejZwrociloBladAdres0Metoda1 {
            get {
                return ResourceManager.GetString("WywolanieUslugiSieciowejZwrociloBladAdres0Metoda1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Zadanie aktywacji procesu o identyfikatorze instancji &apos;{0}&apos; już istnieje w bazie danych.
        /// </summary>
        internal static string ZadanieAktywacjiProcesuOdentyfikatorzeInstancji0JuzIstniejeWBazieDanych {
            get {
                return ResourceManager.GetString("ZadanieAktywacjiProcesuOdentyfikatorzeInstancji0JuzIstniejeWBazieDanych", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Zadanie aktywacji procesu posiada nieprawidłowy identyfikator instancji &apos;{0}&apos;.
        /// </summary>
        internal static string ZadanieAktywacjiProcesuPosiadaNieprawidlowyIdentyfikatorInstancji0 {
            get {
                return ResourceManager.GetString("ZadanieAktywacjiProcesuPosiadaNieprawidlowyIdentyfikatorInstancji0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Zadanie użytkownika: &apos;{0}&apos;, powodujące trwałe przerwanie wykonywanie procesu: &apos;{1}&apos; zostało przyjęte..
        /// </summary>
        internal static string ZadanieUzytkownika0PowodujaceTrwalePrzerwanieWykonywanieProcesu1ZostaloPrzyjete {
            get {
                return ResourceManager.GetString("ZadanieUzytkownika0PowodujaceTrwalePrzerwanieWykonywanieProcesu1ZostaloPrzyjete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Zadanie użytkownika: &apos;{0}&apos;, powodujące trwałe zatrzymanie procesu: &apos;{1}&apos; na najbliższym stanie zostało przyjęte..
        /// </summary>
        internal static string ZadanieUzytkownika0PowodujaceTrwaleZatrzymanieProcesu1NaNajblizszymStanieZostaloPrzyjete {
            get {
                return ResourceManager.GetString("ZadanieUzytkownika0PowodujaceTrwaleZatrzymanieProcesu1NaNajblizszymStanieZostaloPrzyjete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Zakolejkowany.
        /// </summary>
        internal static string Zakolejkowany {
            get {
                return ResourceManager.GetString("Zakolejkowany", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Z czasem oczekiwania do {0}.
        /// </summary>
        internal static string ZCzasemOczekiwaniaDo0 {
            get {
                return ResourceManager.GetString("ZCzasemOczekiwaniaDo0", resourceCulture);
            }
        }
    }
}

namespace RentaRel.BusinessPlatform.Application.Contracts {
  /// <summary>
  ///   Teksty aplikacji (zasób Localization.resx).
  /// </summary>
  public partial class Localization {
    private static global::System.Resources.ResourceManager resourceMan;

    /// <summary>
    ///   Menedżer zasobów tej klasy.
    /// </summary>
    public static global::System.Resources.ResourceManager ResourceManager {
      get {
        if (object.ReferenceEquals(resourceMan, null)) {
          resourceMan = new global::System.Resources.ResourceManager("RentaRel.BusinessPlatform.Application.Contracts.Localization", typeof(Localization).Assembly);
        }
        return resourceMan;
      }
    }

    /// <summary>
    ///   Kultura wyszukiwania zasobów; null oznacza kulturę UI bieżącego wątku.
    /// </summary>
    public static global::System.Globalization.CultureInfo Culture { get; set; }

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Brak uprawnień do oglądania tej strony.
    /// </summary>
    public static string AccessDeniedToViewThisPage => ResourceManager.GetString("AccessDeniedToViewThisPage", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Anuluj.
    /// </summary>
    public static string Cancel => ResourceManager.GetString("Cancel", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Zmień.
    /// </summary>
    public static string Change => ResourceManager.GetString("Change", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wybierz plik.
    /// </summary>
    public static string ChooseFile => ResourceManager.GetString("ChooseFile", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Potwierdzenie.
    /// </summary>
    public static string Confirmation => ResourceManager.GetString("Confirmation", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Usuń.
    /// </summary>
    public static string Delete => ResourceManager.GetString("Delete", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Usunąć plik?.
    /// </summary>
    public static string DeleteFile => ResourceManager.GetString("DeleteFile", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Podgląd dokumentu jest niemożliwy, format nie jest obsługiwany.
    /// </summary>
    public static string DocumentPreviewImpossibleFormatIsNotSupported => ResourceManager.GetString("DocumentPreviewImpossibleFormatIsNotSupported", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Pobierz.
    /// </summary>
    public static string Download => ResourceManager.GetString("Download", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd.
    /// </summary>
    public static string Error => ResourceManager.GetString("Error", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie udało się pobrać informacji o źródle danych kontrolki.
    /// </summary>
    public static string FailedToGatherControlDatasourceInformation => ResourceManager.GetString("FailedToGatherControlDatasourceInformation", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie można wysłać pliku.
    /// </summary>
    public static string FileCannotBeSent => ResourceManager.GetString("FileCannotBeSent", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Zawartość pliku nie zgadza się z jego rozszerzeniem.
    /// </summary>
    public static string FileContentAndExtensionDoesNotMatch => ResourceManager.GetString("FileContentAndExtensionDoesNotMatch", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Rozszerzenie pliku jest niedozwolone.
    /// </summary>
    public static string FileExtensionIsNotAllowed => ResourceManager.GetString("FileExtensionIsNotAllowed", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wymagany jest identyfikator pliku.
    /// </summary>
    public static string FileIdIsRequired => ResourceManager.GetString("FileIdIsRequired", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Plik jest uszkodzony.
    /// </summary>
    public static string FileIsCorrupted => ResourceManager.GetString("FileIsCorrupted", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nie znaleziono pliku.
    /// </summary>
    public static string FileNotFound => ResourceManager.GetString("FileNotFound", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Rozmiar pliku przekracza limit {0}.
    /// </summary>
    public static string FileSizeExceedesTheLimit0 => ResourceManager.GetString("FileSizeExceedesTheLimit0", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nieprawidłowe dane w zapytaniu.
    /// </summary>
    public static string InvalidDataInQuery => ResourceManager.GetString("InvalidDataInQuery", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Bez nazwy.
    /// </summary>
    public static string NoName => ResourceManager.GetString("NoName", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do OK.
    /// </summary>
    public static string Ok => ResourceManager.GetString("Ok", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nieznany typ pliku.
    /// </summary>
    public static string UnknownFileType => ResourceManager.GetString("UnknownFileType", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Potwierdzenie operacji.
    /// </summary>
    public static string ConfirmationOfTheOperation => ResourceManager.GetString("ConfirmationOfTheOperation", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Brak uprawnień do wykonania wybranej akcji.
    /// </summary>
    public static string AccessDeniedToExecuteSelectedAction => ResourceManager.GetString("AccessDeniedToExecuteSelectedAction", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Brak uprawnień do wyświetlenia formularza.
    /// </summary>
    public static string AccessDeniedToViewTheForm => ResourceManager.GetString("AccessDeniedToViewTheForm", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Data musi się mieścić w zakresie od {0} do {1}.
    /// </summary>
    public static string DateMustBeBetween0And1 => ResourceManager.GetString("DateMustBeBetween0And1", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Pole nie może być puste.
    /// </summary>
    public static string FieldValue0CanNotBeEmpty => ResourceManager.GetString("FieldValue0CanNotBeEmpty", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Niepoprawny format daty.
    /// </summary>
    public static string InvalidDateFormat => ResourceManager.GetString("InvalidDateFormat", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Niepoprawna wartość.
    /// </summary>
    public static string InvalidValue => ResourceManager.GetString("InvalidValue", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Niepoprawna wartość: pole przyjmuje tylko wartości ujemne.
    /// </summary>
    public static string InvalidValueFieldAcceptsOnlyNegativeValues => ResourceManager.GetString("InvalidValueFieldAcceptsOnlyNegativeValues", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Niepoprawna wartość: pole przyjmuje tylko wartości ujemne lub 0.
    /// </summary>
    public static string InvalidValueFieldAcceptsOnlyNegativeValuesOr0 => ResourceManager.GetString("InvalidValueFieldAcceptsOnlyNegativeValuesOr0", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Niepoprawna wartość: pole przyjmuje tylko wartości dodatnie.
    /// </summary>
    public static string InvalidValueFieldAcceptsOnlyPositiveValues => ResourceManager.GetString("InvalidValueFieldAcceptsOnlyPositiveValues", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Niepoprawna wartość: pole przyjmuje tylko wartości dodatnie lub 0.
    /// </summary>
    public static string InvalidValueFieldAcceptsOnlyPositiveValuesOr0 => ResourceManager.GetString("InvalidValueFieldAcceptsOnlyPositiveValuesOr0", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wystąpiły błędy walidacji. Czy kontynuować zapis?.
    /// </summary>
    public static string ValidationErrorsHaveOccurredContinueSaving => ResourceManager.GetString("ValidationErrorsHaveOccurredContinueSaving", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wartość za duża, największa dopuszczalna wartość to {0}.
    /// </summary>
    public static string ValueTooLargeMaximumAcceptableValueIs0 => ResourceManager.GetString("ValueTooLargeMaximumAcceptableValueIs0", Culture);

    /// <summary>
    ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wartość za mała, najmniejsza dopuszczalna wartość to {0}.
    /// </summary>
    public static string ValueTooSmallMinimumAcceptableValueIs0 => ResourceManager.GetString("ValueTooSmallMinimumAcceptableValueIs0", Culture);
  }
}

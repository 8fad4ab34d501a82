/*
 * Carries an error code, a short description and a user message to an error view, with two
 * ready-made instances for 404 and 500.
 */
namespace RentaRel.Framework.Mvc.ViewModels
{
    public class ErrorViewModel : ViewModel
    {
        public int ErrorCode { get; set; }
        public string ErrorDescription { get; set; }
        public string UserMessage { get; set; }

        /// <summary>
        /// Both are shared static instances whose properties can still be set, so changing one
        /// alters it for every later use. The verbatim UserMessage keeps its line break and the
        /// indentation of its second line.
        /// </summary>
        public static readonly ErrorViewModel PageNotFound = new ErrorViewModel
        {
            ErrorCode = 404,
            ErrorDescription = "Nie odnaleziono strony",
            UserMessage = @"Strona której szukasz nie istnieje. Sprawdź poprawność wprowadzonego adresu, a następnie odśwież stronę.
            Możesz również wrócić na ekran startowy klikając ponizszy przycisk."
        };

        public static readonly ErrorViewModel InternalError = new ErrorViewModel
        {
            ErrorCode = 500,
            ErrorDescription = "Wystąpił błąd aplikacji",
            UserMessage = @"Wystąpił błąd wewnętrzny aplikacji. Proszę o kontakt z administratorem.
            Możesz również wrócić na ekran startowy klikając ponizszy przycisk."
        };
    }
}

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs w ramach realizacji generowania JavaScript na klucie.
	/// </summary>
	public interface IQuavazoClientScript
	{
		/// <summary>
		/// Generuje kod JS blokujący kontrolkę.
		/// </summary>
		string SetDisabled();
		/// <summary>
		/// Generuje kod JS informujący czy kontrolka jest zablokowana.
		/// </summary>
		string IsDisabled();
		/// <summary>
		/// Generuje kod JS odblokowujący kontrolkę.
		/// </summary>
		string SetEnabled();
		/// <summary>
		/// Generuje kod JS informujący czy kontrolka jest dostępna.
		/// </summary>
		string IsEnabled();
		/// <summary>
		/// Generuje kod JS na ustawienie wartości do kontrolki.
		/// </summary>
		/// <param name="a_strValueReturningJsCode"></param>
		string SetValue(string a_strValueReturningJsCode);
		/// <summary>
		/// Generuje kod JS na pobranie wartości z kontrolki.
		/// </summary>
		string GetValue();
		/// <summary>
		/// Generuje kod JS na ustawienie stylu.
		/// </summary>
		/// <param name="a_strCssKeyReturningJsCode">Klucz stylu CSS.</param>
		/// <param name="a_strCssValueReturningJsCode">Wartość stylu CSS.</param>
		string SetStyle(string a_strCssKeyReturningJsCode, string a_strCssValueReturningJsCode);
		/// <summary>
		/// Generuje kod JS na pobranie danych stylu.
		/// </summary>
		/// <param name="a_strCssKeyReturningJsCode">Klucz stylu CSS.</param>
		string GetStyle(string a_strCssKeyReturningJsCode);
		/// <summary>
		/// Generuje kod JS na ustawienie klasy CSS.
		/// </summary>
		/// <param name="a_strCssClassNameReturningJsCode">Nazwa klasy CSS.</param>
		string SetClass(string a_strCssClassNameReturningJsCode);
		/// <summary>
		/// Generuje kod JS na pobranie klasy CSS kontrolki.
		/// </summary>
		string GetClass();
		/// <summary>
		/// Generuje kod JS na informację, że wprowadzone dane są poprawne.
		/// </summary>
		string SetValid();
		/// <summary>
		/// Generuje kod JS na informację, że wprowadzone dane są niepoprawne.
		/// </summary>
		string SetInvalid();
		/// <summary>
		/// Generuje kod JS na ustawienie pola na wymagane/niewymagane.
		/// </summary>
		/// <param name="a_isRequired"></param>
		/// <returns></returns>
		string SetRequired(bool a_isRequired);
		/// <summary>
		/// Generates JS code returning whether the field is currently required; the counterpart of
		/// SetRequired.
		/// </summary>
		string GetRequired();
		/// <summary>
		/// Generuje kod JS na pokazanie pola.
		/// </summary>
		string Show();
		/// <summary>
		/// Generuje kod JS na schowanie pola
		/// </summary>
		string Hide();
		/// <summary>
		/// Generuje kod JS informujący czy kontrolka jest widoczna.
		/// </summary>
		string IsVisible();
		/// <summary>
		/// Generuje kod JS informujący czy kontrolka jest schowana.
		/// </summary>
		string IsHidden();
	} 
}

namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Kontrolka przeznaczona do wprowadzania numeru dowodu osobistego
    /// </summary>
    public interface IIdentityCardTextBox : IMaskedTextBox
    {
        /// <summary>
        /// Numer dowodu osobistego.
        /// </summary>
        string IdentityCardNumber { get; set; }

        /// <summary>
        /// Sprawdza czy numer dowodu osobistego jest poprawny
        /// </summary>
        /// <returns>Czy kontrolka ma poprawny numer dowodu osobistego</returns>
        bool IsValid();
    }
}

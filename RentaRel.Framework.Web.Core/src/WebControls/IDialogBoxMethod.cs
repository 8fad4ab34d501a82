namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Members used from page code.
    /// </summary>
    public interface IDialogBoxMethod
    {
        /// <summary>
        /// Zwraca funkcje js obslugujaca dane okno dialogowe
        /// </summary>
        string ClientFunction { get; }
      

    }
}

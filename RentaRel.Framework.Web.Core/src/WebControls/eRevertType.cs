namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Typy powrotu przeciągniętego elementu do jego poprzedniej pozycji.
    /// </summary>
    public enum eRevertType
    {
        /// <summary>
        /// Powrót przy poprawnym upuszczeniu przeciąganego elementu.
        /// </summary>
        Valid,
        /// <summary>
        /// Powrót przy niepoprawnym upuszczeniu przeciąganego elementu.
        /// </summary>
        Invalid,
        /// <summary>
        /// Brak powrotu przeciąganego elementu.
        /// </summary>
        False
    }
}

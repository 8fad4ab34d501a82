namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Uchwyty wymiarowania
    /// </summary>
    public enum eHandleType
    {
        /// <summary>
        /// North (góra).
        /// </summary>
        N,
        /// <summary>
        /// South (dno).
        /// </summary>
        S,
        /// <summary>
        /// East (wschód).
        /// </summary>
        E,
        /// <summary>
        /// West (zachód).
        /// </summary>
        W,
        /// <summary>
        /// North East (północny wschód)
        /// </summary>
        NE,
        /// <summary>
        /// South East (południowywschód)
        /// </summary>
        SE,
        /// <summary>
        /// South West (południowy zachód)
        /// </summary>
        SW,
        /// <summary>
        /// North West (północny zachód)
        /// </summary>
        NW,
        /// <summary>
        /// Ogólny wszystko dostępne.
        /// </summary>
        ALL
    }
}

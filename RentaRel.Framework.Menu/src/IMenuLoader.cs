namespace RentaRel.Framework.Menu
{
    public interface IMenuLoader
    {
        /// <summary>
        /// Na podstawie danego parametru wczytuje Menu objekt
        /// </summary>
        /// <param name="a_param">Parametr</param>
        /// <returns>Menu objekt</returns>
        Menu LoadMenu(object a_param);

        /// <summary>
        /// Klasa do deserializacji pobranych danych
        /// </summary>
        IMenuSerializer Serializer { get; set; }

        IMenuRenderConstraint RenderConstraint { get; set; }
    }

    /// <summary>
    /// Loader Menu
    /// </summary>
    public interface IMenuLoader<in TId> : IMenuLoader
    {
        /// <summary>
        /// Na podstawie danego parametru wczytuje Menu objekt
        /// </summary>
        /// <param name="a_param">Parametr</param>
        /// <returns>Menu objekt</returns>
        Menu LoadMenu(TId a_param);
    }
}

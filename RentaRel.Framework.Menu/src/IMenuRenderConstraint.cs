using System.Collections.ObjectModel;

namespace RentaRel.Framework.Menu
{
    /// <summary>
    /// Interfejs pozwala przefiltrować Menu w trakcie wczytywania
    /// oraz przy ponownej próbie użycia z Cache.
    ///
    /// Aby powyższe działało poprawnie zaleca się leniwe wczytywanie
    /// dalszych kroków Menu.
    /// </summary>
    public interface IMenuRenderConstraint
    {
        /// <summary>
        /// Filtr zwraca nową referencję do items gdy przefiltrowanie
        /// zakończone sukcesem
        /// </summary>
        /// <param name="a_data">Wszystkie dane Menu</param>
        /// <returns>Przefiltrowane dane Menu</returns>
        Collection<IMenuItem> FilterData(Collection<IMenuItem> a_data);

        /// <summary>
        /// Context can be set here for filters that need request state but whose FilterData takes
        /// no context argument.
        /// </summary>
        object Context { get; set; }
    }

    public interface IMenuRenderConstraint<in TContext> : IMenuRenderConstraint
    {
        /// <summary>
        /// The context is passed directly rather than through the Context property.
        /// </summary>
        Collection<IMenuItem> FilterData(Collection<IMenuItem> a_data, TContext a_context);
    }

    public interface IMenuRenderConstraint<in TContext, in TMenu> : IMenuRenderConstraint<TContext> where TMenu : Menu
    {
        Collection<IMenuItem> FilterData(TMenu a_menu);

        Collection<IMenuItem> FilterData(TMenu a_menu, TContext a_context);
    }
}

using System.Collections.ObjectModel;

namespace RentaRel.Framework.Menu
{
    /// <summary>
    /// Kolekcja elementów Menu
    /// </summary>
    public abstract class Menu
    {
        /// <summary>
        /// The collection is created once in the constructor and cannot be replaced from outside,
        /// so loaders and filters change menu contents by editing it in place.
        /// </summary>
        public Collection<IMenuItem> Items
        {
            get;
            private set;
        }

        protected Menu()
        {
            Items = new Collection<IMenuItem>();
        }
    }
}

using System.Collections.ObjectModel;

namespace RentaRel.Framework.Menu
{
    /// <summary>
    /// Kolekcja elementów Menu
    /// </summary>
    public abstract class Menu
    {
        /// <summary>
        /// The collection is created once in the constructor and cannot be replaced from outside
        /// this assembly; the file loader puts the render constraint's filtered collection in its place.
        /// </summary>
        public Collection<IMenuItem> Items
        {
            get;
            internal set;
        }

        protected Menu()
        {
            Items = new Collection<IMenuItem>();
        }
    }
}

using System.Collections.Generic;

namespace RentaRel.Framework.Menu
{
    /// <summary>
    /// Mechanizm Cache Menu, liczba Menu która występuje w jednen sesji nie powinna
    /// przewyższać liczby kilku.
    /// </summary>
    class DictionaryCache : IMenuCache
    {
        /// <summary>
        /// Keys are compared with the key type's own Equals and GetHashCode, so two distinct key
        /// objects of a type without value equality never share an entry.
        /// </summary>
        private Dictionary<object, Menu> _cache = new Dictionary<object, Menu>(1);

        /// <summary>
        /// Pobranie menu z cache
        /// </summary>
        /// <param name="a_key">Klucz Menu</param>
        /// <returns>Menu</returns>
        public Menu GetMenu(object a_key)
        {
            // A cached menu is returned as the same instance on every call, so changes made by a
            // caller are seen by later callers.
            if (_cache.ContainsKey(a_key))
                return _cache[a_key];

            // On a miss the menu is loaded once and kept; a loader exception propagates and
            // nothing is stored for the key.
            Menu oMenu = Loader.LoadMenu(a_key);

            // Add throws if the key appeared between the check and this call, since the dictionary
            // is not synchronized.
            _cache.Add(a_key, oMenu);

            return oMenu;
        }

        /// <inheritdoc cref="IMenuCache.InCache"/>
        public bool InCache(object a_input)
        {
            return _cache.ContainsKey(a_input);
        }

        /// <inheritdoc cref="IMenuCache.Store"/>
        public void Store(object a_key, Menu a_input)
        {
            // The indexer overwrites an existing entry, unlike the Add in GetMenu.
            _cache[a_key] = a_input;
        }

        public IMenuLoader Loader { get; set; }

        public object Context { get; set; }
    }
}

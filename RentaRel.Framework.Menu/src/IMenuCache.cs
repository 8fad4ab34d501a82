namespace RentaRel.Framework.Menu
{
    /// <summary>
    /// Mechanizm Cache dla Menu. Bazuje na serializacji więc klucz używany dla cache
    /// odpowiada należy do klasy Loader'a.
    /// </summary>
    public interface IMenuCache
    {
        /// <summary>
        /// Pobranie Menu z cache jeśli nie istnieje Menu zostaje załadowane z Loader'a
        /// </summary>
        /// <param name="a_key">Klucz Menu</param>
        /// <returns>Menu</returns>
        Menu GetMenu(object a_key);

        /// <summary>
        /// Sprawdza czy dane obecne są w cache
        /// </summary>
        bool InCache(object a_key);

        /// <summary>
        /// Przechowuje dane użyte do na API do zmiany stanu
        /// </summary>
        /// <param name="a_key">Klucz Menu</param>
        /// <param name="a_input">Menu</param>
        void Store(object a_key, Menu a_input);

        /// <summary>
        /// The cache delegates loading to this loader and must have it set before GetMenu is
        /// called.
        /// </summary>
        IMenuLoader Loader { get; set; }

        /// <summary>
        /// Neither cache implementation reads Context; it is only stored here.
        /// </summary>
        object Context { get; set; }
    }
}

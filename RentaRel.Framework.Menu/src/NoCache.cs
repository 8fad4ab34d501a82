/*
 * Cache that keeps nothing: each lookup goes straight to the loader, InCache always reports false
 * and Store discards its input.
 */
namespace RentaRel.Framework.Menu
{
    /// <summary>
    /// Dummy Cache, wymusza każdorazowe wczytanie menu
    /// </summary>
    internal class NoCache : IMenuCache
    {
        public Menu GetMenu(object aKey)
        {
            // Loader must be assigned before the first call; the key is handed to it unchanged.
            return Loader.LoadMenu(aKey);
        }

        public bool InCache(object a_input)
        {
            return false;
        }

        public void Store(object a_key, Menu a_input)
        {
        }

        public IMenuLoader Loader { get; set; }

        public object Context { get; set; }
    }
}

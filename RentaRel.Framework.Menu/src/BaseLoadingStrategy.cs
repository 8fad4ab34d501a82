/*
 * Picks a menu for a context: when the subclass reports a specific id, the menu is fetched from
 * the cache by that id; otherwise the subclass supplies a default menu.
 */
namespace RentaRel.Framework.Menu
{
    public abstract class BaseLoadingStrategy<TContext, TMenuId> : IMenuLoadingStrategy<TContext> where TContext : class
    {
        protected abstract bool IsSpecificMenuSet(TContext a_context, out TMenuId a_id);
        protected abstract Menu GetDefaultMenu(IMenuCache a_cache, TContext a_context);

        public Menu LoadMenu(IMenuCache a_cache, TContext a_context)
        {
            TMenuId id;
            if (IsSpecificMenuSet(a_context, out id))
                return a_cache.GetMenu(id);

            return GetDefaultMenu(a_cache, a_context);
        }

        public Menu LoadMenu(IMenuCache a_cache, object a_context)
        {
            // A context of any other type becomes null through the as cast, so the subclass hooks
            // receive null.
            return LoadMenu(a_cache, a_context as TContext);
        }
    }
}

/*
 * Strategy contract for loading a menu through a cache, in an untyped form and a context-typed
 * form that extends it.
 */
namespace RentaRel.Framework.Menu
{
    public interface IMenuLoadingStrategy
    {
        Menu LoadMenu(IMenuCache a_cache, object a_context);
    }

    public interface IMenuLoadingStrategy<in TContext> : IMenuLoadingStrategy
    {
        Menu LoadMenu(IMenuCache a_cache, TContext a_context);
    }
}

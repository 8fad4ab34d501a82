/*
 * Contract for view engine registration through one parameterless method that returns nothing.
 */
namespace RentaRel.Framework.Mvc.Configs.Interfaces
{
    public interface IViewEngineConfig
    {
        void RegisterViewEngines();
    }
}

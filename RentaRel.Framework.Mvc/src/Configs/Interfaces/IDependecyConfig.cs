/*
 * Contract for a type that registers dependencies in one parameterless call.
 */
namespace RentaRel.Framework.Mvc.Configs.Interfaces
{
    public interface IDependecyConfig
		{
        void RegisterDependencies();
		}
}

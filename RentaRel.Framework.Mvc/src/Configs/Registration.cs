/*
 * Runs configuration by convention: Configure resolves TConfig from ObjectBuilder and calls its
 * Register. Register then uses Register<I> to invoke a named method on every class in the
 * application assembly that implements I.
 */
using System.Linq;
using System.Web.Compilation;
using RentaRel.Framework.Mvc.Configs.Attributes;

namespace RentaRel.Framework.Mvc.Configs
{
    public abstract class Registration<TConfig> where TConfig : Registration<TConfig> {
        protected abstract void Register();

        public static void Configure() {
            ObjectBuilder.GetInstance<TConfig>().Register();
        }

        protected void Register<I>(string methodName, params object[] parameters) {
            var assembly = BuildManager.GetGlobalAsaxType().BaseType?.Assembly;
            // Discovery runs only when the assembly holding Global.asax's base type is named
            // exactly like TConfig's namespace.
            if (assembly?.GetName().Name != (typeof(TConfig).Namespace ?? "")) {
                return;
            }

            var types = assembly
                .GetTypes()
                .Where(x => x.IsClass && typeof(I).IsAssignableFrom(x))
                .ToList()
                .OrderBy(x => x.GetCustomAttributes(typeof(OrderAttribute), false).Count() > 0
                            ? ((OrderAttribute)x.GetCustomAttributes(typeof(OrderAttribute), false).First()).RunOrder
                            : 1);

            foreach (var type in types) {
                var instance = ObjectBuilder.GetInstance(type);
                type.GetMethod(methodName).Invoke(instance, parameters);
            }
        }
    }
}

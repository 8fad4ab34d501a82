/*
 * Lists the MVC controller classes found in loaded assemblies and describes their actions and
 * parameters. GetControllers builds controller names in "FullName, AssemblyName" form and caches
 * them in a static field. GetActions takes such a name back. Both resolve the name through
 * GetMethods, which turns it into a Type and keeps its public instance methods that return
 * ActionResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web.Mvc;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.Framework.Mvc;

namespace RentaRel.BusinessPlatform.Web.Navigation
{
	[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
	[ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, AddressFilterMode = AddressFilterMode.Any)]
	[KnownType(typeof(ActionDetails[]))]
	public class MvcControllersService : IMvcControllersService
	{
		/// <summary>
		/// This is filled on the first GetControllers call and reused afterwards, so assemblies
		/// loaded later are not scanned.
		/// </summary>
		private static string[] Sm_controllers;

		public string[] GetControllers()
		{
			if (Sm_controllers == null)
			{
				Type controllerType = typeof(Controller);
				// Drops the last segment of each root namespace to get an assembly name, e.g.
				// "A.B.Controllers" becomes "A.B".
				IEnumerable<string> namespaces = MvcNamespaces.RootNamespaces.Select(ns =>
				{
					var parts = ns.Split('.').AsEnumerable().Reverse().Skip(1).Reverse();
					return String.Join(".", parts);
				});

				Sm_controllers = AppDomain.CurrentDomain.GetAssemblies()
										.Where(a => namespaces.Contains(a.GetName().Name))
										.SelectMany(assembly => assembly.GetTypes())
										.Where(type=>
													type.IsSubclassOf(controllerType)
													&& !MvcNamespaces.RootNamespaces.Contains(type.Namespace)
													&& MvcNamespaces.RootNamespaces.Any(ns => type.Namespace.StartsWith(ns))
											  )
										.Select(controller => controller.FullName + ", " + controller.Assembly.GetName().Name)
										.Where(controller => GetMethods(controller).Any(method => !method.GetCustomAttributes<ChildActionOnlyAttribute>().Any()))
										.ToArray();
			}

			return Sm_controllers;
		}

		public ActionDetails[] GetActions(string controller)
		{
			return GetMethods(controller)
						.Select(method => new ActionDetails
						{
							Name = method.Name,
							ParameterInfos = method.GetParameters()
													.SelectMany(param =>
													{
														// A model class outside the System namespace is
														// flattened into its public instance properties of
														// non-class type. A string parameter stays as one
														// entry, while the string properties of a model are
														// dropped.
														if (param.ParameterType.IsClass && param.ParameterType.Namespace != "System")
														{
															return param.ParameterType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
																					.Where(prop => !prop.PropertyType.IsClass)
																					.SelectMany(prop => CreateParameterDetails(prop.Name, prop.PropertyType));
														}

														return CreateParameterDetails(param.Name, param.ParameterType);
													})
													.ToArray()
						})
						.ToArray();
		}

		private static IEnumerable<ParameterDetails> CreateParameterDetails(string name, Type type)
		{
			if (!type.IsGenericType)
			{
				return new[]
						{
							new ParameterDetails
								{
									Name = name,
									Type = type.Name
								}
						};
			}

			// A generic type yields one entry per type argument under the same name, e.g. an int?
			// parameter "id" gives Name "id", Type "Int32".
			return type.GenericTypeArguments.Select(arg => new ParameterDetails
			{
				Name = name,
				Type = arg.Name
			}).ToArray();
		}

		private static IEnumerable<MethodInfo> GetMethods(string controller)
		{
			// An unresolvable name gives an empty sequence. The return type must be exactly
			// ActionResult, so methods declared with a derived result type are not listed.
			return Type.GetType(controller)?.GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(method => method.ReturnType == typeof(ActionResult)) ?? Enumerable.Empty<MethodInfo>();
		}
	}
}

/*
 * Generates at runtime a subclass of InterfaceAdapter that implements a requested interface by
 * forwarding each interface method to a method of an implementation type read from the Target
 * field. For every interface method, including those of base interfaces, GenerateMethod picks the
 * target method by name (optionally remapped), first by exact parameter types and then through
 * FindImplementation's looser assignability rules, and emits boxing or unboxing where value and
 * reference types differ. One prototype is built per implementation, interface and mapping key and
 * cached; each Create call hands out a copy, binding Target when an object is passed.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using RentaRel.Framework.Exceptions;

namespace RentaRel.Framework.ReflectionUtilities
{
	public class InterfaceAdapter 
	{
		/// <summary>
		/// Cache of prototype adapters keyed by GetTypeSignature; every Create overload returns a
		/// shallow copy so the shared prototype is never bound to a target.
		/// </summary>
		private static Hashtable Sm_hshReadyAdapters = new Hashtable();
		
		/// <summary>
		/// Read by every generated method on each call; the overloads taking only a Type leave it
		/// null, so the caller must assign it before calling interface methods.
		/// </summary>
		public object Target;

		public static InterfaceAdapter Create(Type a_neededInterface, Type a_implementationType)
		{
			CheckParams(a_neededInterface, a_implementationType);
			// MemberwiseClone keeps the generated runtime type, so the returned copy can be cast
			// to a_neededInterface.
			return (InterfaceAdapter)(CreateOrCache(a_neededInterface, a_implementationType, null).MemberwiseClone());
		}

		public static InterfaceAdapter Create(Type a_neededInterface, object a_implementation)
		{
			Throw.IfNull(a_implementation, "Implementacja jest wymagana");

			CheckParams(a_neededInterface, a_implementation.GetType());
			
			InterfaceAdapter adapter = (InterfaceAdapter)(CreateOrCache(a_neededInterface, a_implementation.GetType(), null).MemberwiseClone());
			adapter.Target = a_implementation;
			return adapter;
		}

		/// <summary>
		/// a_methodMapping maps interface method names to implementation method names; entries
		/// whose key or value is not a string end the signature loop early with an error marker.
		/// </summary>
		public static InterfaceAdapter Create(Type a_neededInterface, Type a_implementationType, IDictionary a_methodMapping)
		{
			CheckParams(a_neededInterface, a_implementationType);
			return (InterfaceAdapter)(CreateOrCache(a_neededInterface, a_implementationType, a_methodMapping).MemberwiseClone());
		}

		public static InterfaceAdapter Create(Type a_neededInterface, object a_implementation, IDictionary a_methodMapping)
		{
			Throw.IfNull(a_implementation, "Implementacja jest wymagana");

			CheckParams(a_neededInterface, a_implementation.GetType());

			InterfaceAdapter adapter = (InterfaceAdapter)(CreateOrCache(a_neededInterface, a_implementation.GetType(), a_methodMapping).MemberwiseClone());
			adapter.Target = a_implementation;
			return adapter;
		}

		private static void CheckParams(Type a_neededInterface, Type a_implementation)
		{
			if(!a_neededInterface.IsInterface)
				throw new ArgumentException("Pierwszy parametr wywołania musi być typem wskazującym na interfejs!");

			// Abstract classes and interfaces are refused because the adapter calls members of a
			// concrete object held in Target.
			if (a_implementation.IsAbstract || a_implementation.IsInterface)
			{
				throw new ArgumentException("Implementacja musi być konkretną klasą (nie abstract, nie interface)");
			}
		}

		//---------------------------------------------------------------------
		private static InterfaceAdapter CreateOrCache(Type a_neededInterface, Type a_implementation, IDictionary a_methodMapping)
		{
			string strTypeSignature = GetTypeSignature(a_neededInterface, a_implementation, a_methodMapping);
			InterfaceAdapter adapter = Sm_hshReadyAdapters[strTypeSignature] as InterfaceAdapter;
			if (adapter == null)
			{
				lock (Sm_hshReadyAdapters)
				{
					// Checked again under the lock so two threads missing the cache at once build
					// the prototype only once.
					adapter = Sm_hshReadyAdapters[strTypeSignature] as InterfaceAdapter;
					if (adapter == null)
					{
						adapter = InternalCreate(a_neededInterface, a_implementation, a_methodMapping, strTypeSignature);
						Sm_hshReadyAdapters[strTypeSignature] = adapter;
					}
				}
			}
			return adapter;
		}

		private static InterfaceAdapter InternalCreate(Type a_neededInterface, Type a_implementation, IDictionary a_customMethodMapping, string a_tmpTypeName)
		{
			ModuleBuilder moduleBuilder = GetModuleBuilder();

			// Each call builds a new dynamic module, so the type name taken from the signature
			// never clashes with an earlier one.
			TypeBuilder typeBuilder = moduleBuilder.DefineType(a_tmpTypeName + "_TYPE", TypeAttributes.Public,
					typeof(InterfaceAdapter), new Type[] { a_neededInterface });

			foreach (MethodInfo interfaceMethod in a_neededInterface.GetMethods())
			{
				GenerateMethod(typeBuilder, interfaceMethod, a_implementation, a_customMethodMapping);
			}

			// An interface's GetMethods does not include members of the interfaces it extends, so
			// those are generated separately; GetInterfaces returns every ancestor, not only
			// direct ones.
			foreach (Type baseInterface in a_neededInterface.GetInterfaces())
			{
				foreach (MethodInfo interfaceMethod in baseInterface.GetMethods())
				{
					GenerateMethod(typeBuilder, interfaceMethod, a_implementation, a_customMethodMapping);
				}
			}

			return Activator.CreateInstance(typeBuilder.CreateType()) as InterfaceAdapter;
		}

		private static bool CheckAssigment(Type a_tInput, Type a_tOutput)
		{
			// Accepts the same type, a subclass, value type to object, object to value type, or
			// object to anything; for example Int32 to Object and Object to String pass, while
			// Int32 to Int64 and a class to an interface it implements do not.
			return a_tInput == a_tOutput || a_tInput.IsSubclassOf(a_tOutput) || (a_tInput.IsValueType && a_tOutput == typeof(object)) || (a_tInput == typeof(object) && a_tOutput.IsValueType) || (a_tInput == typeof(object));
		}

		private static void GenerateMethod(TypeBuilder a_typeBuilder, MethodInfo a_interfaceMethod, Type a_implementation, IDictionary a_customMethodMapping)
		{
			ParameterInfo[] interfaceMethodParameters = a_interfaceMethod.GetParameters();
			
			Type[] interfaceMethodParameterTypes = new Type[interfaceMethodParameters.Length];
			for (int i = 0; i < interfaceMethodParameters.Length; i++)
			{
				interfaceMethodParameterTypes[i] = interfaceMethodParameters[i].ParameterType;
			}

			string strTargetMethodName = null;

			if (a_customMethodMapping != null)
			{
				// A mapping entry only renames the target; when the interface name is absent, the
				// implementation method with the same name is used.
				strTargetMethodName = a_customMethodMapping[a_interfaceMethod.Name] as string;
			}
				
			if (strTargetMethodName == null)
			{
				strTargetMethodName = a_interfaceMethod.Name;
			}
			
			// The exact-signature lookup uses the interface parameter types; FindImplementation is
			// only consulted when no method matches them exactly.
			MethodInfo method = a_implementation.GetMethod(strTargetMethodName, interfaceMethodParameterTypes);
			if (method == null)
			{
				method = FindImplementation(a_interfaceMethod, a_implementation, strTargetMethodName);
			}
			if (method == null)
				throw new Exception("Klasa " + a_implementation.FullName + " nie posiada metody " + a_interfaceMethod.Name);
			
			// The implementation's return type is the input and the interface's is the output, so
			// an implementation returning Int32 fits an interface returning Object.
			if (!CheckAssigment(method.ReturnType, a_interfaceMethod.ReturnType))
			{
				throw new Exception("Metoda " + a_implementation.FullName + "." + a_interfaceMethod.Name + " musi zwracać wartość typu, którą można przypisać zmiennej typu " + a_interfaceMethod.ReturnType.FullName);
			}

			ParameterInfo[] targetMethodParameters = method.GetParameters();
			Type[] targetMethodParameterTypes = new Type[targetMethodParameters.Length];
			for (int i = 0; i < targetMethodParameters.Length; i++)
			{
				targetMethodParameterTypes[i] = targetMethodParameters[i].ParameterType;
			}

			// DYNAMIC METHOD
			MethodBuilder methodBuilder = a_typeBuilder.DefineMethod(
				a_interfaceMethod.Name, // name
				MethodAttributes.Public | MethodAttributes.Virtual, // attributes
				a_interfaceMethod.ReturnType, // return type
				interfaceMethodParameterTypes); // parameters types

			ILGenerator ilGenerator = methodBuilder.GetILGenerator();

			// Load Target object (subject of interface) - this.Target
			FieldInfo fiTarget = typeof(InterfaceAdapter).GetField("Target");
			// Argument 0 is the adapter; its Target becomes the object the forwarded call is made
			// on.
			ilGenerator.Emit(OpCodes.Ldarg_0); // load this
			ilGenerator.Emit(OpCodes.Ldfld, fiTarget); // load target
			
			// Load target method arguments - m(a1,...,an)
			for (int i = 0; i < interfaceMethodParameters.Length; i++)
			{
				ilGenerator.Emit(OpCodes.Ldarg_S, (byte)i + 1);

				// we need conversion of parameter type between target and interface method
				if (targetMethodParameterTypes[i].IsValueType && !interfaceMethodParameterTypes[i].IsValueType)
				{
					ilGenerator.Emit(OpCodes.Unbox, targetMethodParameterTypes[i]);
					ilGenerator.Emit(OpCodes.Ldobj, targetMethodParameterTypes[i]);
				}
				else if (!targetMethodParameterTypes[i].IsValueType && interfaceMethodParameterTypes[i].IsValueType)
				{
					ilGenerator.Emit(OpCodes.Box, interfaceMethodParameterTypes[i]);
				}
				// Else !TargetMethodParameterTypes[i].IsValueType && !InterfaceMethodParameterTypes[i].IsValueType - not needed
			}

			// Call target method
			if (method.IsFinal)
			{
				ilGenerator.Emit(OpCodes.Call, method);
			}
			else
			{
				ilGenerator.Emit(OpCodes.Callvirt, method);
			}

			// Adapt returned type
			if (method.ReturnType.IsValueType && !a_interfaceMethod.ReturnType.IsValueType)
			{
				ilGenerator.Emit(OpCodes.Box, method.ReturnType);
			}
			else if (!method.ReturnType.IsValueType && a_interfaceMethod.ReturnType.IsValueType)
			{
				ilGenerator.Emit(OpCodes.Unbox, a_interfaceMethod.ReturnType);
				ilGenerator.Emit(OpCodes.Ldobj, a_interfaceMethod.ReturnType);
			}

			ilGenerator.Emit(OpCodes.Ret);
		}

		//---------------------------------------------------------------------
		private static string GetTypeSignature(Type a_interfaceNeeded, Type a_implementation, IDictionary a_customMethodMapping)
		{
			StringBuilder strbld = new StringBuilder();

			// Nested type names contain "+", so a type My.Ns.Impl+Inner becomes
			// My_Ns_Impl_IN_Inner, followed by "__2__" and the interface name treated the same
			// way.
			string strClean = a_implementation.FullName.Replace('.', '_').Replace("+", "_IN_");
			strbld.Append(strClean);

			strbld.Append("__2__");

			strClean = a_interfaceNeeded.FullName.Replace('.', '_').Replace("+", "_IN_");

			strbld.Append(strClean);

			if (a_customMethodMapping != null)
			{				
				foreach(DictionaryEntry keyVal in a_customMethodMapping)
				{
					string strIfMethodName = keyVal.Key as string;
					string strImpMethodName = keyVal.Value as string;

					if (strIfMethodName == null || strImpMethodName == null)
					{
						strbld.Append("ErrName");
						break;
					}

					MethodInfo ifMi;
					MethodInfo impMi;
					try
					{
						ifMi = a_interfaceNeeded.GetMethod(strIfMethodName);
						impMi = a_implementation.GetMethod(strImpMethodName);
					}
					catch (AmbiguousMatchException)
					{
						// Overloaded names make GetMethod ambiguous, so the names themselves stand
						// in for indexes in the key.
						strbld.Append("_" + strIfMethodName + "_" + strImpMethodName);
						continue;
					}
					
					if (ifMi == null || impMi == null)
					{
						strbld.Append("ErrMeth");
						break;
					}
					
					// Each resolved mapping adds the positions of both methods in their GetMethods
					// arrays, so a pair at positions 2 and 5 appends "_2_5".
					int intIfMIdx = Array.IndexOf(a_interfaceNeeded.GetMethods(), ifMi);
					int intImpMIdx = Array.IndexOf(a_implementation.GetMethods(), impMi);

					if (intIfMIdx < 0 || intImpMIdx < 0)
					{
						strbld.Append("ErrIdx");
						break;
					}

					strbld.Append("_" + intIfMIdx.ToString() + "_" + intImpMIdx.ToString());
				}
			}


			return strbld.ToString();
		}

		private static ModuleBuilder GetModuleBuilder()
		{
			AssemblyName assemblyName = new AssemblyName();
			assemblyName.Name = "InterfaceAdapterAssembly";
			AssemblyBuilder assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName,
			                                                                                AssemblyBuilderAccess.Run);
			ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule(assemblyName.Name + "_MODULE");
			return moduleBuilder;
		}

		private static MethodInfo FindImplementation(MethodInfo a_interfaceMethod, Type a_implementation, string a_requestedName)
		{
			// Fallback search over the public methods named a_requestedName with as many
			// parameters as the interface method, where each interface parameter type must pass
			// CheckAssigment against the candidate's type.
			MethodInfo[] methods = a_implementation.GetMethods();
			
			ParameterInfo[] interfaceMethodParameters = a_interfaceMethod.GetParameters();
			
			ArrayList foundMethods = new ArrayList();

			// Let's try find method in a_implementation that has the same parameters list as 
			//   intrerace method parameters list, all parameters from imp must be assigned from if 
			//   type to imp target parameter type to recognize method as method to use.
			foreach (MethodInfo method in methods)
			{
				if (method.Name != a_requestedName)
					continue;
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == interfaceMethodParameters.Length)
				{
					if (parameters.Length == 0)
					{
						// With no parameters there is nothing to compare, so the first same-named
						// parameterless method is taken at once.
						return method;
					}

					int i = 0;
					for (; i < interfaceMethodParameters.Length; i++)
					{
						if (!CheckAssigment(interfaceMethodParameters[i].ParameterType, parameters[i].ParameterType))
						{
							break;
						}
					}
					if (i >= interfaceMethodParameters.Length)
					{
						foundMethods.Add(method);
					}
				}
			}

			if (foundMethods.Count == 0)
			{
				return null;
			}
			
			// More than one candidate cannot be told apart by these rules, so the call is refused
			// rather than one being picked.
			if (foundMethods.Count > 1)
			{
				throw new ArgumentException("Możliwa wiecej niż jedna implementacja metody " + a_interfaceMethod.Name + " wśród metod typu " + a_implementation.FullName);
			}

			return foundMethods[0] as MethodInfo;
		}
	}
}

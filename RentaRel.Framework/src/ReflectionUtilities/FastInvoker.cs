/*
 * Creates, once per method signature, a runtime-emitted subclass whose Invoke(target, args) calls
 * one MethodInfo directly instead of through reflection. Create builds a signature key with
 * GetMethodSignature and looks it up in a shared cache. On a miss, InternalCreateInvoker emits the
 * Invoke body in a fresh dynamic assembly, instantiates the type and stores TargetInfo on that
 * instance. The emitted Invoke checks the argument count, unboxes value-type arguments, boxes
 * value-type results and returns null for void methods.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;

namespace RentaRel.Framework.ReflectionUtilities
{
	public abstract class FastInvoker : IFastInvoker
	{
		/// <summary>
		/// Shared by all threads: lookups happen outside the lock and only inserts are done inside
		/// it.
		/// </summary>
		private static Hashtable Sm_hshReadyInvokers = new Hashtable();
		private string m_strTargetInfo;

		public abstract object Invoke(object a_target, params object[] a_pars);
		
		public string TargetInfo
		{
			get { return m_strTargetInfo; }
		}

		public static IFastInvoker Create(MethodInfo a_method)
		{
			string strMethodSignature = GetMethodSignature(a_method);
			IFastInvoker methodInvoker = Sm_hshReadyInvokers[strMethodSignature] as IFastInvoker;
			if (methodInvoker == null)
			{
				lock (Sm_hshReadyInvokers)
				{
					// Looked up again under the lock because another thread may have built and
					// stored the same invoker between the first lookup and taking the lock.
					methodInvoker = Sm_hshReadyInvokers[strMethodSignature] as IFastInvoker;
					if (methodInvoker == null)
					{
						methodInvoker = InternalCreateInvoker(a_method, strMethodSignature);
						Sm_hshReadyInvokers[strMethodSignature] = methodInvoker;
					}
				}
			}
			return methodInvoker;
		}

		private static IFastInvoker InternalCreateInvoker(MethodInfo a_method, string a_typeName)
		{
			// A new dynamic assembly and module are made on every call, so the "_TYPE" name cannot
			// collide with an earlier generated type.
			ModuleBuilder moduleBuilder = GetModuleBuilder();

			TypeBuilder typeBuilder = moduleBuilder.DefineType(a_typeName + "_TYPE", TypeAttributes.Public,
					typeof(FastInvoker), new Type[] { typeof(IFastInvoker)});

			// The signature matches the abstract Invoke; inside it argument 0 is the invoker
			// itself, 1 is the target and 2 is the argument array.
			Type[] objInvokeParams = new Type[] { typeof(Object), typeof(Object[]) };
			MethodBuilder invokeMethod = typeBuilder.DefineMethod("Invoke", // name
				MethodAttributes.Public | MethodAttributes.Virtual,
				typeof (object), // return type
				objInvokeParams);

			ParameterInfo[] parameters = a_method.GetParameters();
			int count = parameters.Length; // parameters count

			ILGenerator ilGen = invokeMethod.GetILGenerator();
			Label correctParamsCount = ilGen.DefineLabel();
			Label countParamsChecked = ilGen.DefineLabel();
			Label isArray = ilGen.DefineLabel();
			Label notArray = ilGen.DefineLabel();
			
			// A null array counts as zero arguments, so a parameterless method may be called with
			// null while a two-parameter method called with null compares 0 against 2 and throws.
			ilGen.Emit(OpCodes.Ldarg_2);
			ilGen.Emit(OpCodes.Brtrue, isArray);
			ilGen.Emit(OpCodes.Ldc_I4, 0);
			ilGen.Emit(OpCodes.Br, countParamsChecked);

			ilGen.MarkLabel(isArray);
			ilGen.Emit(OpCodes.Ldarg_2);
			ilGen.Emit(OpCodes.Isinst, typeof(Array));
			ilGen.Emit(OpCodes.Brfalse, notArray);
			
			ilGen.Emit(OpCodes.Ldarg_2);
			ilGen.Emit(OpCodes.Ldlen);

			ilGen.MarkLabel(countParamsChecked);
			// The supplied length must equal the parameter count exactly: three arguments for a
			// two-parameter method give 3 ≠ 2 and a TargetParameterCountException.
			ilGen.Emit(OpCodes.Ldc_I4, count);
			ilGen.Emit(OpCodes.Beq, correctParamsCount);

			ilGen.Emit(OpCodes.Newobj, typeof (TargetParameterCountException).GetConstructor(Type.EmptyTypes));
			ilGen.Emit(OpCodes.Throw);

			ilGen.MarkLabel(notArray);
			ilGen.Emit(OpCodes.Ldstr, "Not an array!");
			ilGen.Emit(OpCodes.Newobj, typeof(Exception).GetConstructor(new Type[] { typeof(string) }));
			ilGen.Emit(OpCodes.Throw);


			ilGen.MarkLabel(correctParamsCount);
			// Static methods get no target pushed, so the a_target argument is ignored for them.
			if (!a_method.IsStatic)
			{
				ilGen.Emit(OpCodes.Ldarg_1);
			}
			for (int j = 0; j < count; j++)
			{
				ilGen.Emit(OpCodes.Ldarg_2);
				ilGen.Emit(OpCodes.Ldc_I4, j); // load param index
				ilGen.Emit(OpCodes.Ldelem_Ref);

				Type t = parameters[j].ParameterType;
				// Value-type arguments arrive boxed in the object array and are unboxed and copied
				// onto the stack; reference types are passed as they are.
				if (t.IsValueType)
				{
					ilGen.Emit(OpCodes.Unbox, t);
					ilGen.Emit(OpCodes.Ldobj, t);
				}
			}

			// Methods not marked final or static are reached with callvirt, which also null-checks
			// the target.
			if (a_method.IsFinal || a_method.IsStatic)
			{
				ilGen.Emit(OpCodes.Call, a_method);
			}
			else
			{
				ilGen.Emit(OpCodes.Callvirt, a_method);
			}

			// A value-type result is boxed so it fits the object return; a reference result is
			// already an object, and void methods push null instead.
			if (a_method.ReturnType != typeof (void))
			{
				if (a_method.ReturnType.IsValueType)
				{
					ilGen.Emit(OpCodes.Box, a_method.ReturnType);
				}
			}
			else
			{
				ilGen.Emit(OpCodes.Ldnull);
			}

			ilGen.Emit(OpCodes.Ret);

			FastInvoker fastInvoker = Activator.CreateInstance(typeBuilder.CreateType()) as FastInvoker;
			// The private field is set on the one instance that goes into the cache, so every
			// caller sees the same TargetInfo.
			fastInvoker.m_strTargetInfo = GetTargetInfo(a_method);
			return fastInvoker;
		}

		/// <summary>
		/// Produces readable text such as "Ns.Calc.Add(Int32,String)" for Add(int, string);
		/// parameter types use short names, unlike the cache key.
		/// </summary>
		private static string GetTargetInfo(MethodInfo a_methodInfo)
		{
			StringBuilder sbTargetInfo = new StringBuilder();

			sbTargetInfo.Append(a_methodInfo.DeclaringType.FullName);
			sbTargetInfo.Append( '.' );
			sbTargetInfo.Append( a_methodInfo.Name);
			sbTargetInfo.Append( '(' );
			bool blnIsFirstPar = true;
			foreach (ParameterInfo parameterInfo in a_methodInfo.GetParameters())
			{
				if (!blnIsFirstPar)
				{
					sbTargetInfo.Append( ',' );
				}
				sbTargetInfo.Append(parameterInfo.ParameterType.Name);
				blnIsFirstPar = false;
			}
			sbTargetInfo.Append( ')' );
			return sbTargetInfo.ToString();
		}

		/// <summary>
		/// Builds a cache key such as "VI_Ns.Type_Method_RSystem.String_VSystem.Int32RSystem.String"
		/// for an instance virtual method returning a reference and taking a value and a reference
		/// parameter; the return type, type arguments and parameter types are included, so
		/// overloads get distinct keys.
		/// </summary>
		private static string GetMethodSignature(MethodInfo a_methodInfo)
		{
			StringBuilder sbMethSignature = new StringBuilder();
			
			if (a_methodInfo.IsFinal)
				sbMethSignature.Append("F"); // final = static or source defined without virtual ...
			else
				sbMethSignature.Append("V"); // virtual, interface
			
			if (a_methodInfo.IsStatic)
				sbMethSignature.Append("S");
			else
				sbMethSignature.Append("I");
			
			sbMethSignature.Append('_');
			sbMethSignature.Append(a_methodInfo.DeclaringType.FullName);
			sbMethSignature.Append('_');
			sbMethSignature.Append(a_methodInfo.Name);
			sbMethSignature.Append('_');
			if (a_methodInfo.ReturnType == typeof (void))
				sbMethSignature.Append('v');
			else
				if (a_methodInfo.ReturnType.IsValueType)
					sbMethSignature.Append('V');
				else
					sbMethSignature.Append('R');
			// The return type and type arguments tell apart conversion operators and generic
			// method instances that take the same parameters.
			sbMethSignature.Append(a_methodInfo.ReturnType.ToString());
			foreach (Type typeArgument in a_methodInfo.GetGenericArguments())
				sbMethSignature.Append(typeArgument.ToString());
			
			sbMethSignature.Append('_');

			// Each parameter adds its kind letter and full type name, so Add(int, string) adds
			// "VSystem.Int32RSystem.String".
			foreach (ParameterInfo parameterInfo in a_methodInfo.GetParameters())
			{
				if (parameterInfo.ParameterType.IsValueType)
					sbMethSignature.Append('V');
				else
					sbMethSignature.Append('R');
				sbMethSignature.Append(parameterInfo.ParameterType.ToString());
			}

			return sbMethSignature.ToString();
		}

		private static ModuleBuilder GetModuleBuilder()
		{
			AssemblyName assemblyName = new AssemblyName();
			assemblyName.Name = "FastInvokerFactoryAssembly";
			AssemblyBuilder assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
			ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule(assemblyName.Name + "_MODULE");
			return moduleBuilder;
		}
	}
}

/*
 * Invokes a target with an array of arguments and describes that target.
 */
using System.Reflection.Emit;

namespace RentaRel.Framework.ReflectionUtilities {
	public interface IFastInvoker {
		object Invoke(object a_target, params object[] a_pars);
		string TargetInfo { get; }
	}
}

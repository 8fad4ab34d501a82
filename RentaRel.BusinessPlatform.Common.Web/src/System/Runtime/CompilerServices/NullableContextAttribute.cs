/*
 * Internal attribute holding one byte in Flag; it may be used once on a class, delegate, method,
 * interface or struct and is not inherited.
 */
using System;

namespace System.Runtime.CompilerServices
{

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
	internal sealed partial class NullableContextAttribute : Attribute
	{
		public NullableContextAttribute(byte flag)
		{
			Flag = flag;
		}
	}
}

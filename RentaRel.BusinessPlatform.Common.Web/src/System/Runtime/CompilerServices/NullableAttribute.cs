/*
 * Internal attribute that carries nullability flags as a byte array in NullableFlags; it may be
 * used once per target and is not inherited.
 */
using System;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
	internal sealed partial class NullableAttribute : Attribute
	{
        /// <summary>
        /// Wraps the single flag in a one-element array, so both constructors store the flags as an
        /// array.
        /// </summary>
        public NullableAttribute(byte flag)
        {
            NullableFlags = new byte[] { flag };
        }

        public NullableAttribute(byte[] flags)
        {
            NullableFlags = flags;
        }
	}
}

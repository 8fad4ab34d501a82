/*
 * Attribute holding an array of nullability flag bytes. It may appear at most once per target and
 * is not inherited.
 */
namespace System.Runtime.CompilerServices
{
    using System;

    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Event |
        AttributeTargets.Parameter |
        AttributeTargets.ReturnValue |
        AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false )]
    sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// Wraps the single flag in a one-element array, so readers always see an array.
        /// </summary>
        public NullableAttribute( byte flag )
        {
            NullableFlags = new byte[] { flag };
        }

        public NullableAttribute( byte[] flags )
        {
            // The array is stored as passed.
            NullableFlags = flags;
        }
    }
}

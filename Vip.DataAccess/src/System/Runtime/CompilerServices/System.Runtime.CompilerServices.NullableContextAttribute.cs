/*
 * Attribute holding one nullability flag byte for types, delegates and methods. It may appear once
 * per target and is not inherited.
 */
namespace System.Runtime.CompilerServices
{
    using System;

    [AttributeUsage( AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Delegate | AttributeTargets.Interface |
AttributeTargets.Method, AllowMultiple = false, Inherited = false )]
    sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;
        public NullableContextAttribute( byte flag )
        {
            Flag = flag;
        }
    }

}

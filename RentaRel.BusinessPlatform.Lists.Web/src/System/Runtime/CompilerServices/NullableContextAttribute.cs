#pragma warning disable IDE0130
#pragma warning disable IDE0161
#pragma warning disable CA1019

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// This attribute is emitted if a nullable context is specified in source (or
    /// specified using metadata on a module or type) for an element that does not
    /// have nullable context explicitly specified in metadata.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        // Stores the raw {0,1,2} transform scheme emitted by the C# compiler
        public readonly byte Flag;

        /// <summary>
        /// Applies the same 0, 1 or 2 meaning to all members in scope that carry no
        /// NullableAttribute of their own.
        /// </summary>
        public NullableContextAttribute(byte b)
        {
            Flag = b;
        }
    }
}

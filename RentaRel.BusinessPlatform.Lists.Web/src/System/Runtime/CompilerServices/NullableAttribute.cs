#pragma warning disable IDE0130
#pragma warning disable IDE0161
#pragma warning disable CA1019

#nullable enable

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Indicates that the compiler has emitted null reference information for the associated
    /// attribute target. It is either omitted if all elements are non-nullable, a byte if the
    /// symbol's type is fully default-initializable, or an array of flags corresponding to
    /// every (nested) element of the symbol's type, using the following encoding:
    ///
    /// 0 - element is oblivious.
    /// 1 - element is not nullable.
    /// 2 - element is nullable.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// Null only if a null array is passed to the array constructor; the byte constructor
        /// always stores a one-element array.
        /// </summary>
        public readonly byte[]? NullableFlags;

        public NullableAttribute(byte value)
        {
            // A single byte covers the whole type, e.g. 2 marks every element as nullable.
            NullableFlags = new byte[] { value };
        }

        public NullableAttribute(byte[] value)
        {
            NullableFlags = value;
        }
    }
}

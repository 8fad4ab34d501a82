/*
 * Attribute for types and enums with an optional settable contract type. It may be repeated and is
 * not inherited.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, Inherited = false, AllowMultiple = true)]
    internal sealed class RequiredMemberAttribute : Attribute
    {
        public Type? RequiredContract { get; set; }
        public RequiredMemberAttribute()
        {
        }
    }
}

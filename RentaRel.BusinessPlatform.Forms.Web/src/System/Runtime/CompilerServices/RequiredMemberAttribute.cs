/*
 * Repeatable, non-inherited attribute for classes, structs, enums and interfaces that records a
 * contract type in RequiredContract.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, AllowMultiple = true, Inherited = false)]
    internal sealed class RequiredMemberAttribute : System.Attribute
    {
        public Type RequiredContract { get; set; }
    }
}

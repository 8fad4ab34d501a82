/*
 * Supplies, internally, the attribute the C# compiler finds by this name to mark types that
 * declare members with the required modifier.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, AllowMultiple = true, Inherited = false)]
    internal sealed class RequiredMemberAttribute : Attribute
    {
        // Attribute Constructor
        public RequiredMemberAttribute()
        {
        }

        public Type RequiredContract { get; set; }
    }
}

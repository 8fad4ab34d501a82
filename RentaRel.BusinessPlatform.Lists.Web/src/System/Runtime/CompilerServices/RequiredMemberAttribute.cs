/*
 * Declares RequiredMemberAttribute, which may be applied more than once to classes, structs, enums
 * and interfaces. It also carries a settable RequiredContract type.
 */
#pragma warning disable IDE0130
#pragma warning disable IDE0161
#pragma warning disable CA1019

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Specifies that a type has required members.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, AllowMultiple = true, Inherited = false)]
    internal sealed class RequiredMemberAttribute : Attribute
    {
        /// <summary>
        /// Stays null unless set, since the parameterless constructor leaves it unassigned.
        /// </summary>
        public Type RequiredContract { get; set; }

        public RequiredMemberAttribute()
        {
        }
    }
}

/*
 * Declares an internal attribute, repeatable on classes, structs, enums and interfaces, not
 * inherited, holding one settable Type.
 */
namespace System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, AllowMultiple = true, Inherited = false)]
internal sealed class RequiredMemberAttribute : Attribute
{
    public Type RequiredContract { get; set; }
    public RequiredMemberAttribute()
    {
    }
}

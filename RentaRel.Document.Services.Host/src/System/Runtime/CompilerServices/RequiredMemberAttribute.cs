/*
 * An internal attribute, allowed several times on classes, structs, enums and interfaces but not
 * inherited, that holds one Type.
 */
namespace System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Class |
    AttributeTargets.Struct |
    AttributeTargets.Enum |
    AttributeTargets.Interface,
    AllowMultiple = true, Inherited = false)]
internal sealed class RequiredMemberAttribute : Attribute
{
    public Type RequiredContract { get; set; }
}

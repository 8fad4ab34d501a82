/*
 * Declares an internal, non-inherited attribute that can be applied more than once to classes,
 * structs, enums and interfaces, carrying a settable RequiredContract type.
 */
namespace System.Runtime.CompilerServices
{
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, AllowMultiple = true, Inherited = false)]
internal sealed class RequiredMemberAttribute : Attribute
{
public Type RequiredContract { get; set; }

public RequiredMemberAttribute()
{
}
}
}

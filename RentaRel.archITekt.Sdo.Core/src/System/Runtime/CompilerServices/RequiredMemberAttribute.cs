#nullable enable
namespace System.Runtime.CompilerServices;

/// <summary>Specifies that a type has required members or that a member is required.</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, AllowMultiple = true, Inherited = false)]
#pragma warning disable CS1591
#pragma warning disable IDE0002
#pragma warning disable SA1601
internal sealed class RequiredMemberAttribute : Attribute
{
  public Type? RequiredContract { get; set; }
}

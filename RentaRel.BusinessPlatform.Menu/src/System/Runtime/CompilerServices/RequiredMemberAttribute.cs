/*
 * Declares the attribute that the C# compiler places on types with required members, and finds by
 * name.
 */
namespace System.Runtime.CompilerServices
{
  [AttributeUsage(
    AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface,
    AllowMultiple = true, Inherited = false)]
  internal sealed class RequiredMemberAttribute : Attribute
  {
    public Type RequiredContract { get; set; }
  }
}

/*
 * Supplies the attribute the C# compiler finds by full name to mark types with required members.
 */
namespace System.Runtime.CompilerServices
{
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, Inherited = false, AllowMultiple = true)]
  internal sealed class RequiredMemberAttribute : Attribute
  {
      public Type RequiredContract { get; set; }
  }
}

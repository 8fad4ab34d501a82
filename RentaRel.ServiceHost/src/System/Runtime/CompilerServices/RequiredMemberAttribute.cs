/*
 * Declares an internal attribute carrying a contract type; it can be applied several times to
 * classes, structs, enums and interfaces and is not inherited.
 */
namespace System.Runtime.CompilerServices {
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, AllowMultiple = true, Inherited = false)]
  internal sealed class RequiredMemberAttribute : Attribute {
    public Type RequiredContract { get; set; }
  }
}

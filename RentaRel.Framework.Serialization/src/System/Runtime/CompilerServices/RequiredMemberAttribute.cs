/*
 * Internal attribute, repeatable on classes, structs, enums and interfaces and not inherited,
 * naming one contract Type.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, AllowMultiple = true, Inherited = false)]
    internal sealed class RequiredMemberAttribute : Attribute
    {
        public Type RequiredContract { get; set; }
    }
}

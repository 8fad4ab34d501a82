/*
 * Supplies the attribute by its well-known name for types with required members; RequiredContract
 * starts as null, and null! suppresses the nullable warning.
 */
namespace System.Runtime.CompilerServices
{
    [global::System.AttributeUsage(
        global::System.AttributeTargets.Class |
        global::System.AttributeTargets.Struct |
        global::System.AttributeTargets.Enum |
        global::System.AttributeTargets.Interface,
        AllowMultiple = true, Inherited = false)]
    internal sealed class RequiredMemberAttribute : Attribute
    {
        public Type RequiredContract { get; set; } = null!;
    }
}

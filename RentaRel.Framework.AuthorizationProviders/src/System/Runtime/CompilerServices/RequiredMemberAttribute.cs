/*
 * Internal definition of the attribute C# places on types that declare required members, declared
 * here for frameworks that lack it.
 */
namespace System.Runtime.CompilerServices
{
    [System.AttributeUsage(System.AttributeTargets.Class |
        System.AttributeTargets.Struct |
        System.AttributeTargets.Enum |
        System.AttributeTargets.Interface,
        Inherited = false, AllowMultiple = true)]
    internal sealed class RequiredMemberAttribute : Attribute
    {
        public Type RequiredContract { get; set; }
    }
}

namespace System.Runtime.CompilerServices;

/// <summary>
/// Specifies that a type has required members or that a member is required.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true, Inherited = false)]
internal sealed class RequiredMemberAttribute : Attribute
{
    /// <summary>
    /// Optional contract type. The attribute may be applied more than once to the same target and
    /// is not inherited.
    /// </summary>
    public Type? RequiredContract {get; set;}
}

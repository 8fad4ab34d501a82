// ReSharper disable once CheckNamespace
namespace System.Runtime.CompilerServices;

/// <summary>
/// Used to indicate a required member.
/// </summary>
[AttributeUsage(
    AttributeTargets.Class
    | AttributeTargets.Struct
    | AttributeTargets.Enum
    | AttributeTargets.Interface,
    AllowMultiple = true,
    Inherited = false
)]
#if DISABLE_REQUIRED_MEMBER_GENERATION
public
#else
internal
#endif
sealed class RequiredMemberAttribute : Attribute
{
    /// <summary>
    /// Specifies the contract this member supports.
    /// </summary>
    public Type RequiredContract { get; set; }
}

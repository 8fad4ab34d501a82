namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// One type may carry several of these; derived types do not inherit them.
    /// </summary>
    [AttributeUsage(
	AttributeTargets.Class |
	AttributeTargets.Struct |
	AttributeTargets.Enum |
	AttributeTargets.Interface,
	AllowMultiple = true, Inherited = false)]
    sealed class RequiredMemberAttribute : Attribute
    {
        /// <summary>
	/// Gets or sets the contract which must be supported by a type containing
	/// the attributed member.
	/// </summary>
	public Type RequiredContract { get; set; }
    }
}

namespace Microsoft.CodeAnalysis
{
    sealed class EmbeddedAttribute : System.Attribute {}
}

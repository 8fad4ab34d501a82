#if NETFRAMEWORK
namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Indicates that code is embedded in the target assembly if it cannot be found in any other assembly.
    /// </summary>
    internal sealed class EmbeddedAttribute : global::System.Attribute { }
}
#endif

#pragma warning disable IDE0130
#pragma warning disable IDE0161
#pragma warning disable CA1019

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// This attribute is emitted to module metadata to indicate that a set of safety rules applied during compilation.
    /// This information is used by the runtime to allow consumption of code that use newer rules.
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// Set from the constructor argument and read back by the runtime to decide which ref
        /// safety rules the module was compiled under.
        /// </summary>
        public readonly int Version;

        public RefSafetyRulesAttribute(int version)
        {
            this.Version = version;
        }
    }
}

/*
 * Supplies this attribute internally under its well-known System.Runtime.CompilerServices name, so
 * language features that rely on it build where the base library lacks it.
 */
namespace System.Runtime.CompilerServices
{
    [global::System.AttributeUsage(global::System.AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    internal sealed class CompilerFeatureRequiredAttribute : global::System.Attribute
    {
        public CompilerFeatureRequiredAttribute(string featureName)
            => FeatureName = featureName;

        public string FeatureName { get; }
        public bool IsOptional { get; init; }
    }
}

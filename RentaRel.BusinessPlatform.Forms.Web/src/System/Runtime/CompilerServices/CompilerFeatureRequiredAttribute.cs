/*
 * Attribute in System.Runtime.CompilerServices carrying a feature name and an init-only IsOptional
 * flag; it can target anything and may repeat.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    internal sealed class CompilerFeatureRequiredAttribute : System.Attribute
    {
        public CompilerFeatureRequiredAttribute(string featureName)
        {
            FeatureName = featureName;
        }
        public string FeatureName { get; }

        public bool IsOptional { get; init; }
    }
}

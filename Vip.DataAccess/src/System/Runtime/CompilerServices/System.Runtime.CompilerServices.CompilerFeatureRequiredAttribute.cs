/*
 * Attribute that carries a feature name and an optional flag. It applies to any target, may be
 * repeated, and is not inherited.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    internal sealed class CompilerFeatureRequiredAttribute : Attribute
    {
        public CompilerFeatureRequiredAttribute(string featureName)
        {
            FeatureName = featureName;
        }

        public string FeatureName { get; }
        /// <summary>
        /// Can be set only during object initialization.
        /// </summary>
        public bool IsOptional { get; init; }
    }
}

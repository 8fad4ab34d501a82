namespace System.Runtime.CompilerServices;

///<summary>
///Indicates that compiler support for a particular feature is required for the location where this attribute is applied.
///</summary>
[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
internal sealed class CompilerFeatureRequiredAttribute : Attribute
{
///<summary>
///Creates a new instance of the <see cref="CompilerFeatureRequiredAttribute"/> type.
///</summary>
///<param name="featureName">The name of the compiler feature.</param>
public CompilerFeatureRequiredAttribute(string featureName)
    {
        // Stores the name of the compiler feature that a consumer must understand before it may
        // use the marked location.
        FeatureName = featureName;
    }

///<summary>
///The name of the compiler feature.
///</summary>
public string FeatureName { get; }

///<summary>
///If true, the compiler can choose to allow access to the location where this attribute is applied if it does not understand <see cref="FeatureName"/>.
///</summary>
public bool IsOptional { get; init; }
}

#nullable enable
namespace System.Runtime.CompilerServices;

/// <summary>Indicates that compiler support for a particular feature is required to use the currently executing code.</summary>
/// <param name="featureName">The name of the compiler feature.</param>
[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
#pragma warning disable CS1591
#pragma warning disable IDE0002
#pragma warning disable SA1601
internal sealed class CompilerFeatureRequiredAttribute(string featureName) : Attribute
{
  public string FeatureName { get; } = featureName;

  /// <summary>
  /// When true, compilers that do not know the feature may still consume the member.
  /// </summary>
  public bool IsOptional { get; init; }
}

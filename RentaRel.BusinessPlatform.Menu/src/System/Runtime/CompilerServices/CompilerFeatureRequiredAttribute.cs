/*
 * Declares this compiler-support attribute inside the assembly so the C# compiler can find the
 * type by name when the target framework lacks it.
 */
namespace System.Runtime.CompilerServices;

// https://github.com/dotnet/roslyn/blob/main/docs/manual/Breaking%20Changes.md#solutions-should-add-an-empty-internal-compilerfeaturerequiredattribute-class
[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
internal sealed class CompilerFeatureRequiredAttribute(string featureName) : Attribute
{
  public string FeatureName { get; } = featureName;

  public bool IsOptional { get; init; }
}

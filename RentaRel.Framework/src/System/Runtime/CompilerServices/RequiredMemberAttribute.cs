/*
 * Declares two internal attributes. The first can be placed on classes, structs, enums or
 * interfaces any number of times, is not inherited and carries a RequiredContract type. The second
 * can be used on any target and carries a feature name plus an init-only IsOptional flag.
 */
namespace System.Runtime.CompilerServices
{
	[AttributeUsage( AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, AllowMultiple = true, Inherited = false )]
	internal sealed class RequiredMemberAttribute : Attribute
	{
		public Type RequiredContract { get; set; }
	}

	[AttributeUsage( AttributeTargets.All, AllowMultiple = true, Inherited = false )]
	internal sealed class CompilerFeatureRequiredAttribute : Attribute
	{
		public CompilerFeatureRequiredAttribute( string featureName )
		{
			FeatureName = featureName;
		}

		public string FeatureName { get; }

		public bool IsOptional { get; init; }
	}
}

namespace System.Runtime.CompilerServices
{
	internal sealed partial class RefSafetyRulesAttribute
	{
		/// <summary>
		/// The version of the ref safety rules.
		/// </summary>
		public readonly int Version;
	}
}

namespace System.Runtime.CompilerServices
{
	internal sealed partial class NullableAttribute
	{
		/// <summary>
		/// The nullability flags, one per part of the type.
		/// </summary>
		public readonly byte[] NullableFlags;
	}
}

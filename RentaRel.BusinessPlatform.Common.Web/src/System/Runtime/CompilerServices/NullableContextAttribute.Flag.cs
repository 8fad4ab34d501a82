namespace System.Runtime.CompilerServices
{
	internal sealed partial class NullableContextAttribute
	{
		/// <summary>
		/// The default nullability flag.
		/// </summary>
		public readonly byte Flag;
	}
}

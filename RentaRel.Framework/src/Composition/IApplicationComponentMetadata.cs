namespace RentaRel.Framework.Composition {
	public interface IApplicationComponentMetadata {
		/// <summary>
		/// Defines the applications we will run under
		/// </summary>
		string[] Targets { get; }

		/// <summary>
		/// This travels as a number in cached catalog JSON, so enum values must stay stable.
		/// </summary>
		ApplicationComponentSource ComponentSource { get; }

		string ComponentName { get; }
		
		/// <summary>
		/// Definiuje zależności modułów
		/// </summary>
		string[] Dependencies { get; }
	}
}

namespace RentaRel.Framework.Composition {
	/// <summary>
	/// Zadanie uruchamiane względem działania GUI - w trakcie lub po. Gdy zadanie dodawane jest przez <br/>
	/// <see cref="IApplicationComponentDelayed"/>
	/// </summary>
	public enum DelayedWorkType
	{
		/// <summary>
		/// Zadanie kolejkowane jest przed zadaniami typu <see cref="Ui"/> i wykonywane
		/// na wątkach tła puli wątków.
		/// </summary>
		Background = 0,
		/// <summary>
		/// Zadanie kolejkowane jest po zadaniach typu <see cref="Background"/> i wykonywane
		/// na wątku GUI.
		/// </summary>
		Ui = 1,
	}
}

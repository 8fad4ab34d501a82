namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Typ wykorzystywany przez <see cref="VDialog"/>.
	/// </summary>
	public enum eDialogType
	{
		/// <summary>
		/// Okno zawierające zestaw przycisków do potwierdzenia lub odrzucenia
		/// informacji.
		/// </summary>
		Confirm,
		/// <summary>
		/// Okno zawierające zestaw przycisków do potwierdzenia informacji.
		/// </summary>
		Information,
		/// <summary>
		/// Okno zawierające ostrzeżenie wymagające potwierdzenia lub odrzucenia wiadomości.
		/// </summary>
		Alert,
		/// <summary>
		/// Okno pozwalające na wprowadzenie informacji tekstowej i potwierdzenie 
		/// jej lub odrzucenie.
		/// </summary>
		Prompt,
		// Names callers use for the confirmation dialog.
		CONFIRM = Confirm,
		CONFIRMATION = Confirm,
		Confirmation = Confirm,
		ConfirmYesNo = Confirm,
		DialogCommand = Confirm,
		Question = Confirm,
		ConfirmationDialog = Confirm,
		YesNoCancel = Confirm
	}
}

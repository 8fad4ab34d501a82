using System.Web.UI;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interface metod TreeView
	/// </summary>
	public interface ITreeViewMethod
	{
		/// <summary>
		/// Pobiera lub ustawia wartość animacji pojawiania i chowania się labeli.
		/// </summary>
		string Animated { get; set; }

		/// <summary>
		/// Pobiera wartość zaznaczonego węzła.
		/// </summary>
		string SelectedValue { get; set; }

		/// <summary>
		/// Pobiera wartość zaznaczonego węzła.
		/// </summary>
		ITreeViewItem SelectedNode { get; set; }

		/// <summary>
		/// Pobiera lub ustawia separator ścieżki węzłów.
		/// </summary>
		char PathSeparator { get; set; }
	}
}

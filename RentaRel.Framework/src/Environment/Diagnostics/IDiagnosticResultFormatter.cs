/*
 * Collects diagnostic results one at a time into formatted text that Clear resets.
 */
namespace RentaRel.Framework.Environment.Diagnostics {
	public interface IDiagnosticResultFormatter {
		string FormattedDiagnostic { get; }
		void Append( DiagnosticResult a_dr );
		void Clear();
	}
}

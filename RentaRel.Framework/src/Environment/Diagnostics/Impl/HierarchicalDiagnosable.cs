using System.Collections.Generic;
using System.Linq;

namespace RentaRel.Framework.Environment.Diagnostics.Impl
{
    /// <summary>
    /// Testy diagnostyczne wykonywane sekwencyjnie.
    /// </summary>
    public class HierarchicalDiagnosable : IDiagnosable
    {
        /// <summary>
        /// A snapshot list, so the order of execution is fixed when the object is constructed.
        /// </summary>
        private readonly IList<IDiagnosable> m_diagnosableList;

        /// <summary>
        /// Konstruktor obiektu HierarchicalDiagnosable.
        /// </summary>
        /// <param name="a_diagnosableList">Sekwencja atomowych test√≥w diagnostycznych.</param>
        public HierarchicalDiagnosable( params IDiagnosable[] a_diagnosableList )
            : this( (IEnumerable<IDiagnosable>)a_diagnosableList )
        {
        } // public

        /// <summary>
        /// Konstruktor obiektu HierarchicalDiagnosable.
        /// </summary>
        /// <param name="a_diagnosableList">Sekwencja atomowych test√≥w diagnostycznych.</param>
        public HierarchicalDiagnosable( IEnumerable<IDiagnosable> a_diagnosableList )
        {
            if (a_diagnosableList == null)
            {
                throw new System.ArgumentNullException("a_diagnosableList");
            }

            m_diagnosableList = a_diagnosableList.ToList();
        } // public

        /// <summary>
        /// Sekwencyjnie wykonuj≈Çy testy diagnostyczne.
        /// </summary>
        /// <returns>Lista wynik√≥w wykonanych test√≥w.</returns>
        public IEnumerable<DiagnosticResult> Diagnose()
        {
            List<DiagnosticResult> diagnosticResults = new List<DiagnosticResult>();
            foreach ( IDiagnosable diagnosable in m_diagnosableList )
            {
                // The result is enumerated twice, once by AddRange and once by Any, so a lazy
                // sequence runs its check a second time.
                var currentDiagnosticResults = diagnosable.Diagnose();
                diagnosticResults.AddRange( currentDiagnosticResults );
                // The first check that reports an error stops the run; its own results are kept,
                // and the later checks are never executed.
                if (currentDiagnosticResults.Any(d => d.Status == DiagnosticStatus.Error))
                {
                    break;
                }
            }
            
            // Exceptions are not caught here, so a check that throws aborts the whole chain.
            return diagnosticResults;
        } // Diagnose()
    } // HierarchicalDiagnosable
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.Framework.Environment.Diagnostics.Impl
{
    /// <summary>
    /// Wiele niezale≈ºnych test√≥w diagnostycznych.
    /// </summary>
    public class CompositeDiagnosable : IDiagnosable
    {
        /// <summary>
        /// Copied into a list in the constructor, so later changes to the caller's collection do
        /// not change which checks run.
        /// </summary>
        private readonly List<IDiagnosable> m_diagnosables;

        /// <summary>
        /// Konstruktor obiektu CompositeDiagnosable.
        /// </summary>
        /// <param name="a_diagnosables">Sekwencja wszystkich atomowych test√≥w diagnostycznych do wykonania.</param>
        public CompositeDiagnosable( params IDiagnosable[] a_diagnosables )
            : this( (IEnumerable<IDiagnosable>)a_diagnosables )
        {
            // Runs after the chained constructor, which already rejects null and fills the list;
            // this repeats the check and rebuilds the same list.
            if ( a_diagnosables == null )
            {
                throw new ArgumentNullException( "a_diagnosables" );
            }

            m_diagnosables = a_diagnosables.ToList();
        }

        /// <summary>
        /// Konstruktor obiektu CompositeDiagnosable.
        /// </summary>
        /// <param name="a_diagnosables">Wszystkie atomowe testy diagnostyczne.</param>
        public CompositeDiagnosable( IEnumerable<IDiagnosable> a_diagnosables )
        {
            if ( a_diagnosables == null )
            {
                throw new ArgumentNullException( "a_diagnosables" );
            }

            m_diagnosables = a_diagnosables.ToList();
        }

        /// <summary>
        /// Wyselekcjonowanie wszystkich test√≥w diagnostycznych.
        /// </summary>
        /// <returns>Lista wszystkich wynik√≥w test√≥w diagnostycznych.</returns>
        public IEnumerable<DiagnosticResult> Diagnose()
        {
            var diagnosticsResults = new List<DiagnosticResult>();
            // Every check runs no matter what the earlier ones returned, unlike
            // HierarchicalDiagnosable, which stops at the first error.
            foreach ( IDiagnosable diagnosable in m_diagnosables )
            {
                try
                {
                    // AddRange enumerates the sequence, so lazy checks such as AppSettingsCheck
                    // actually execute inside this try block.
                    diagnosticsResults.AddRange( diagnosable.Diagnose() );
                }
                catch ( Exception )
                {
                }
            }

            return diagnosticsResults;
        }
    }
}

/*
 * No-op IDataInteraction for use without a user interface. Display and message calls do nothing
 * and file opening returns completed tasks. Directory selection returns null, confirmations are
 * always granted, and dispatched actions run at once on the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using RentaRel.archITekt.Sdo.Core.Dependencies;
using RentaRel.archITekt.Sdo.Core.DecisionTable;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Services
{
    public class NullDataInteraction : IDataInteraction
    {
        private class NullFormulaContext : IEditFormulaContext
        {
            public void SwitchRoot(string newRoot)
            {
            }

            public void Resume()
            {
            }

            public void Flush()
            {
            }
        }

        /// <summary>
        /// Shared instance; the class holds no state, so one object can serve every caller.
        /// </summary>
        public static IDataInteraction Instance { get; } = new NullDataInteraction();
        /// <summary>
        /// Returns a context whose methods do nothing, and onComplete is never called.
        /// </summary>
        public IEditFormulaContext EditFormula(FormulaData data, Action<string> onComplete, FormulaSchemaContext context = null)
        {
            return new NullFormulaContext();
        }

        public void CancelOngoingEdit()
        {
            
        }

        public void ShowDependencyMap(SdoNodeDescription map)
        {
        }

        public void ShowDependencyMaps(IReadOnlyCollection<SdoNodeDescription> maps,
                                       IReadOnlyCollection<SdoNodeDescription> neighborhood = null)
        {
        }

        public Task OpenFile(string file, CancellationToken token)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Always returns null, as if no directory were selected.
        /// </summary>
        public string SelectDirectoryOrNull()
        {
            return null;
        }

        public Task OpenFile(Guid id, CancellationToken token)
        {
            return Task.CompletedTask;
        }

        public void ShowMessage(string message)
        {
        }

        public void ShowWarning(string message, string title)
        {
        }


        public void DisplaySchema(string name)
        {
        }

        public void DisplayFormula(string dataSpace, string formula, string startPath, Action<string> changed)
        {
        }

        public void ShowSchema(SchemaSpec schema = null)
        {
        }

        public void EditAggregateInfo(DecisionKey selectedKey, bool canEdit)
        {
        }

        /// <summary>
        /// Runs the action synchronously on the caller's thread, so any exception reaches the
        /// caller directly.
        /// </summary>
        public void Dispatch(Action action)
        {
            action.Invoke();
        }

        /// <summary>
        /// Always true, so any operation guarded by a confirmation proceeds.
        /// </summary>
        public bool GetConfirmation(string message)
        {
            return true;
        }
    }
}

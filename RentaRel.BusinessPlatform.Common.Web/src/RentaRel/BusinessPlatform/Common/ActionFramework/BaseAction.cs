/*
 * Base action whose Execute runs a pre-execute hook, the overridable action body and then the
 * CommandExecuted event, in that order.
 */
using System;
using RentaRel.BusinessPlatform.Common.CommandFramework;

namespace RentaRel.BusinessPlatform.Common.ActionFramework
{
	public class BaseAction<T>: IAction<T> where T : ActionData
	{
		#region Implementation of IAction<T>

		public T Data { get; set; }

		#endregion

		#region Implementation of IAction

        object IAction.Data
        {
            get { return Data; }
            // The untyped setter casts, so data of another type throws InvalidCastException.
            set { Data = (T)value; }
        }

        public virtual void Execute()
		{
			OnPreExecute();

			ExecuteAction();

			OnCommandExecuted();
		}

		protected virtual void ExecuteAction()
		{
		}

		protected virtual void OnPreExecute()
		{

		}

		#endregion

		#region Implementation of ICommand

		public event EventHandler CommandExecuted;

		protected virtual void OnCommandExecuted()
		{
			CommandExecuted?.Invoke(this, EventArgs.Empty);
		}

		public void Undo()
		{
			// ExecutionType reports NotUndoable, and Undo matches it by always throwing.
			throw new NotSupportedException();
		}

		public CommandExecutionType ExecutionType => CommandExecutionType.NotUndoable;

	    #endregion

		public void Dispose()
		{
		}
	}
}

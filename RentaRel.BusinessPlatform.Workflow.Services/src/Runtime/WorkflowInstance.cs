/*
 * Wraps one workflow run, starting or continuing it through an IWorkflowInvoker and hooking the
 * state machine that the invoker reports as created. A success callback passed to Continue is
 * parked in a field and fired by the machine's AfterOperationClean event, so the caller sees the
 * resulting state before Continue returns. A write lock together with a released flag serialises
 * callers, and once the holder releases with no writer waiting, every later AquireLock call fails.
 */
using System;
using System.Threading;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.Exceptions;
using RentaRel.Framework;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.Runtime
{
	internal sealed class WorkflowInstance : IWorkflowInstanceInfo
	{
		private readonly IWorkflowInvoker m_workflowInvoker;
		private readonly ReaderWriterLockSlim m_lock;
		private Action<IStateRepresentation> m_onContinueSuccessCallback;
		private bool m_onContinueSuccessCallbackWasExecuted;
		private bool m_released;

		public IStateMachine StateMachine { get; private set; }
		public Guid InstanceId { get; }
		public DateTime Loaded { get; }
		public string CurrentPosition => StateMachine?.CurrentState?.CurrentPosition;

		public WorkflowInstance(IWorkflowInvoker a_workflowInvoker, Guid a_instanceId, DateTime a_loaded)
		{
			InstanceId = a_instanceId;
			Loaded = a_loaded;
			m_workflowInvoker = a_workflowInvoker;
			m_lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
			// Subscribed in the constructor so that StateMachine is already set when Start or
			// Continue makes the invoker create the machine.
			m_workflowInvoker.StateMachineCreated += StateMachineCreatedHandler;
		}

		public void Start(WorkflowActivationParameters a_activationParameters, Func<Exception, bool> a_onExceptionCallback, Action<Exception> a_onHandledExceptionCallback)
		{
			try
			{
				m_workflowInvoker.Start(a_activationParameters);
			}
			catch (WorkflowExceptionHandledException e)
			{
				a_onHandledExceptionCallback?.Invoke(e);
			}
			catch (Exception e)
			{
				// The exception is swallowed only when the exception callback returns true.
				if (a_onExceptionCallback != null && a_onExceptionCallback(e))
				{
					return;
				}
				throw;
			}
		}

		public void Continue(ITrigger a_trigger, Action<IStateRepresentation> a_onSuccessCallback, Func<Exception, bool> a_onExceptionCallback, Action<Exception> a_onHandledExceptionCallback)
		{
			try
			{
				m_onContinueSuccessCallback = a_onSuccessCallback;
				m_workflowInvoker.Continue(InstanceId, a_trigger);
			}
			catch (WorkflowExceptionHandledException e)
			{
				a_onHandledExceptionCallback?.Invoke(e);
			}
			catch (Exception e)
			{
				// Once the success callback has run, the caller has already seen a result, so the
				// exception is rethrown instead of being offered to the exception callback.
				if (!m_onContinueSuccessCallbackWasExecuted && a_onExceptionCallback != null && a_onExceptionCallback(e))
				{
					return;
				}
				throw;
			}
			finally
			{
				// Cleared in every outcome so that a later Continue cannot fire a stale callback
				// or inherit the executed flag.
				m_onContinueSuccessCallback = null;
				m_onContinueSuccessCallbackWasExecuted = false;
			}
		}

		public bool AquireLock()
		{
			if (m_released)
			{
				return false;
			}
			m_lock.EnterWriteLock();
			// Checked again after the wait, because the thread that held the lock may have marked
			// the instance released, and in that case this waiter backs out.
			if (m_released)
			{
				m_lock.ExitWriteLock();
				return false;
			}
			return true;
		}

		public bool ReleaseLock()
		{
			bool result;
			// With no writer waiting, the instance is marked released so that later AquireLock
			// calls return false. Otherwise the lock passes to the waiting writer and the result
			// is false. The caller must hold the write lock on this thread.
			if (m_lock.WaitingWriteCount == 0)
			{
				m_released = true;
				m_lock.ExitWriteLock();
				result = true;
			}
			else
			{
				m_lock.ExitWriteLock();
				result = false;
			}
			return result;
		}

		private void StateMachineCreatedHandler(object sender, StateMachineEventArgs e)
		{
			StateMachine = e.StateMachine;
			StateMachine.AfterOperationClean += StateMachineOnAfterOperationClean;
			StateMachine.BeforeStart += (s, a) =>
			{
				var persister = ObjectBuilder.GetInstance<IWorkflowActivationRequestPersister>();
				persister.UpdateStatus(InstanceId, null);
			};
		}

		/// <summary>
		/// Fires the parked success callback once with the current state, then records that it ran
		/// and clears it.
		/// </summary>
		private void StateMachineOnAfterOperationClean(object sender, WorkflowStateMachine.StateEventArgs stateEventArgs)
		{
			if (m_onContinueSuccessCallback == null)
			{
				return;
			}
			m_onContinueSuccessCallback.Invoke(stateEventArgs.CurrentState);
			m_onContinueSuccessCallbackWasExecuted = true;
			m_onContinueSuccessCallback = null;
		}
	}
}

/*
 * Service endpoint that starts and continues workflows for a given user. Each operation first
 * checks the user id and all its input, then calls the activator or the user-action service
 * resolved from the container. Any exception is logged with the user id and rethrown unchanged.
 * The batch operations check every item before acting on any of them. Because of the
 * single-instance, multiple-concurrency behaviour, one object serves concurrent calls, and they
 * share the two dependency fields.
 */
using System;
using System.Linq;

using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.Framework;
using RentaRel.Framework.Data.ServiceModel;
using RentaRel.Framework.Log;
using System.ServiceModel;

namespace RentaRel.BusinessPlatform.Workflow.Services.Communication
{
	/// <summary> Serwis komunikacji maszyny przep³ywu. </summary>
	[HasDataContext]
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
	internal class WorkflowRuntimeCommunicationService : IWorkflowRuntimeCommunicationService
	{
		/// <summary> Konstruktor. </summary>
		public WorkflowRuntimeCommunicationService()
		{
			// Both dependencies are resolved once, when the single service instance is created,
			// and every concurrent call reuses them.
			m_workflowActivator = ObjectBuilder.GetInstance<IWorkflowActivator>();
			m_workflowUserAction = ObjectBuilder.GetInstance<IWorkflowUserAction>();
		}

		/// <summary> Uruchamia nowy proces. </summary>
		/// <param name="a_data"> Parametry uruchomienia procesu. </param>
		/// <param name="a_userId"> Identyfikator u¿ytkownika. </param>
		public Guid StartWorkflow(StartWorkflowData a_data, string a_userId)
		{
			try
			{
				ValidateUser(a_userId);
				ValidateStartWorkflowData(a_data);

				// The id is made here, so the caller gets it back as soon as Activate returns.
				Guid instanceId = Guid.NewGuid();

				// On the synchronous path a high-priority request maps to High and all others to
				// Normal.
				Priority priority = a_data.HighPriority ? Priority.High : Priority.Normal;

				WorkflowActivationParameters parameters =
					new WorkflowActivationParameters(instanceId, a_data.VersionId, a_userId, WorkflowInvokeType.Message, priority, a_data.Parameters);
				m_workflowActivator.Activate(parameters);

				return instanceId;
			}
			catch (Exception e)
			{
				// The log call gets Guid.Empty because no instance can be assumed to exist yet.
				// The bare throw keeps the original stack trace.
				Logger.LogError(WorkflowServices.WorkflowCommunicationCreateWorkflowBladPodczasTworzeniaProcesuUzytkownik0Aplikacja1, e, a_userId, Guid.Empty);
				throw;
			}
		}

		/// <summary> Uruchamia asynchronicznie nowe procesy. </summary>
		/// <param name="a_data"> Parametry uruchomienia procesu. </param>
		/// <param name="a_userId"> Identyfikator u¿ytkownika. </param>
		public Guid[] StartWorkflowsAsync(StartWorkflowData[] a_data, string a_userId)
		{
			try
			{
				ValidateUser(a_userId);

				// All items are checked first, so one invalid entry means no workflow is started.
				// A null array fails here with a NullReferenceException, which is logged and
				// rethrown.
				foreach (StartWorkflowData workflowData in a_data)
				{
					ValidateStartWorkflowData(workflowData);
				}

				var result = new Guid[a_data.Length];
				// Sorting on the bool in descending order puts high-priority items first, and the
				// stable sort keeps input order within each group. For example, flags [false,
				// true, false] are processed as indices 1, 0, 2.
				foreach (int index in Enumerable.Range(0, a_data.Length).OrderByDescending(i => a_data[i].HighPriority))
				{
					var startData = a_data[index];
					Guid instanceId = Guid.NewGuid();

					// The asynchronous path uses one level lower than the synchronous one: High
					// becomes Normal, and everything else becomes Low.
					Priority priority = startData.HighPriority ? Priority.Normal : Priority.Low;

					WorkflowActivationParameters parameters =
						new WorkflowActivationParameters(instanceId, startData.VersionId, a_userId, WorkflowInvokeType.Message, priority, startData.Parameters);
					m_workflowActivator.ActivateAsync(parameters);

					// Writing by original index keeps the returned ids in the caller's order,
					// whatever order they were processed in.
					result[index] = instanceId;
				}

				// If activating an item throws, the items before it have already been queued, and
				// the caller gets the exception instead of their ids.
				return result.ToArray();
			}
			catch (Exception e)
			{
				Logger.LogError(WorkflowServices.WorkflowCommunicationCreateWorkflowBladPodczasTworzeniaProcesuUzytkownik0Aplikacja1, e, a_userId, Guid.Empty);
				throw;
			}
		}

		/// <summary> Kontynuuje przerwany proces. </summary>
		/// <param name="a_data"> Parametry kontynuacji procesu. </param>
		/// <param name="a_userId"> Identyfikator u¿ytkownika. </param>
		public void ContinueWorkflow(ContinueWorkflowData a_data, string a_userId)
		{
			try
			{
				ValidateUser(a_userId);
				ValidateContinueWorkflowData(a_data);

				// The ticket of the pending action is looked up fresh for each call and then
				// passed with the action code.
				var ticket = m_workflowUserAction.GetActionTicket(a_data.InstanceId);
				m_workflowUserAction.SendUserAction(a_data.InstanceId, WorkflowInvokeType.Message, ticket, a_data.ActionCode, a_userId);
			}
			catch (Exception e)
			{
				Logger.LogError(WorkflowServices.WorkflowCommunicationSendUserActionToWorkflowBladPodczasWzbudzaniaProcesuUzytkownik0Aplikacja1, e, a_userId, Guid.Empty);
				throw;
			}
		}

		/// <summary> Kontynuuje przerwany proces w sposób asynchroniczny. </summary>
		/// <param name="a_data"> Parametry kontynuacji procesu. </param>
		/// <param name="a_userId"> Identyfikator u¿ytkownika. </param>
		public void ContinueWorkflowsAsync(ContinueWorkflowData[] a_data, string a_userId)
		{
			try
			{
				ValidateUser(a_userId);
				foreach (ContinueWorkflowData data in a_data)
				{
					ValidateContinueWorkflowData(data);
				}
				// Items are sent one at a time. An exception on a later item leaves the earlier
				// ones already sent.
				foreach (ContinueWorkflowData data in a_data)
				{
					var ticket = m_workflowUserAction.GetActionTicket(data.InstanceId);
					m_workflowUserAction.SendUserActionAsync(data.InstanceId, WorkflowInvokeType.Message, ticket, data.ActionCode, a_userId);

				}
			}
			catch (Exception e)
			{
				Logger.LogError(WorkflowServices.WorkflowCommunicationSendUserActionToWorkflowBladPodczasWzbudzaniaProcesuUzytkownik0Aplikacja1, e, a_userId, Guid.Empty);
				throw;
			}
		}

		internal static void ValidateUser(string a_userId)
		{
			// An empty id is rejected too, also with ArgumentNullException.
			if (string.IsNullOrEmpty(a_userId)) { throw new ArgumentNullException("a_userId"); }
		}

		private static void ValidateStartWorkflowData(StartWorkflowData a_data)
		{
			if (a_data == null) { throw new ArgumentNullException("a_data"); }
			// An empty VersionId counts as a missing workflow version and is rejected before
			// anything is activated.
			if (a_data.VersionId == Guid.Empty)
			{
				throw new ArgumentException(WorkflowServices.WorkflowCommunicationValidateWorkflowParametersNieprawidlowaWersjaProcesu, "VersionId");
			}
		}

		private static void ValidateContinueWorkflowData(ContinueWorkflowData a_data)
		{
			if (a_data == null) { throw new ArgumentNullException("a_data"); }
		}

		private readonly IWorkflowActivator m_workflowActivator;
		private readonly IWorkflowUserAction m_workflowUserAction;
	}
}

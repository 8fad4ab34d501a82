/*
 * Starts a child workflow from a running one. It builds activation parameters that link the child
 * to the parent's instance and current operation, and records the child's id in the parent's
 * tracking info under a fixed key. It then hands the parameters to the injected activator's
 * asynchronous activation. Any failure after the null check comes back as a
 * SubWorkflowCreatorException that wraps the cause.
 */
using System;
using System.Collections.Generic;

using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.Framework;
using RentaRel.WorkflowStateMachine;
using RentaRel.BusinessPlatform.Guts.Security.User;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities
{
	internal class SubWorkflowCreator : ISubWorkflowCreator
	{
		/// <summary>
		/// Key in the parent's Tracking.Info under which the id of the started child instance is
		/// stored.
		/// </summary>
		public static readonly string Sm_createdInstanceId = "CreatedInstanceId";

		/// <summary> Konstruktor. </summary>
		/// <param name="a_activator"> Instancja klasy aktywuj¹cej procesy. </param>
		public SubWorkflowCreator(IWorkflowActivator a_activator)
		{
			m_activator = a_activator;
		}

		/// <summary> Uruchamia nowy proces. </summary>
		/// <param name="a_executionContext"> Kontekst wykonania procesu. </param>
		/// <param name="a_subWorkflowDefinitionId"> Identyfikator definicji podprocesu. </param>
		/// <param name="a_subWorkflowInstanceId"> Identyfikator instancji podprocesu. </param>
		/// <param name="a_subworkflowInputVariables"> Zmienne wejœciowe podprocesu. </param>
		public void CreateAsynchronousSubworkflow(ExecutionContext a_executionContext, Guid a_subWorkflowDefinitionId, Guid a_subWorkflowInstanceId,
			IDictionary<string, object> a_subworkflowInputVariables)
		{
			// Thrown before the try block, so a null context surfaces as ArgumentNullException and
			// is not wrapped.
			if (a_executionContext == null) { throw new ArgumentNullException("a_executionContext"); }

			try
			{
				// The starting user comes from the container, not from the context, and its ID is
				// turned into the string the activation parameters need.
				IUserInfo user = ObjectBuilder.GetInstance<IUserInfo>();

				// The last two arguments tie the child to its parent: the parent's instance id and
				// the operation it is executing now. The child runs as a message invocation at
				// normal priority.
				var workflowParameters =
					new WorkflowActivationParameters(
						a_subWorkflowInstanceId, a_subWorkflowDefinitionId, user.ID.ToString(), WorkflowInvokeType.Message, Priority.Normal,
						a_subworkflowInputVariables, a_executionContext.InstanceId, a_executionContext.CurrentState.CurrentOperation);

				// The id is written before activation, so it stays in the tracking info even if
				// ActivateAsync throws.
				a_executionContext.Tracking.Info[Sm_createdInstanceId] = a_subWorkflowInstanceId;

				m_activator.ActivateAsync(workflowParameters);
			}
			catch (Exception e)
			{
				// Every failure inside the try block, whether from the container, building the
				// parameters or activation, is rethrown as this type with the original as inner
				// exception.
				throw new SubWorkflowCreatorException(WorkflowServices.BladPodczasTworzeniaPodprocesuAsynchronicznego, e);
			}
		}

		private readonly IWorkflowActivator m_activator;
	}
}

/*
 * Base class for a synchronous service operation that runs a workflow version. VersionId must be
 * set first, because its setter loads the version's input and output parameters, which size and
 * name everything else. Invoke checks that setup and the argument count, maps the leading inputs
 * to named variables, and activates a new workflow instance with the invoke type a subclass picks.
 * It returns the new instance id and fills the out-parameters from the workflow's output
 * variables. Failures are logged and rethrown, and the Begin and End entry points throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.ServiceModel.Dispatcher;
using RentaRel.archITekt.Core.ServiceModel.DynamicContract;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.BusinessPlatform.Workflow.Variables;
using RentaRel.Framework.Log;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Runtime.Variables.Collections;
using RentaRel.WorkflowStateMachine.Runtime.Variables.Keys;


namespace RentaRel.BusinessPlatform.Workflow.Services.ServiceModel.OperationInvokers
{
	public abstract class WorkflowOperationInvokerBase : IDynamicOperationInvoker, IOperationInvoker
	{
		protected readonly IWorkflowActivator WorkflowActivator;
		protected readonly IWorkflowDefinitionInfoService WorkflowDefinitionInfoService;
		protected WorkflowParameterInfo[] InputParameters;
		private Guid m_versionId;
		protected WorkflowParameterInfo[] OutputParameters;
		protected string UserId => "-1";

		protected WorkflowOperationInvokerBase(IWorkflowDefinitionInfoService workflowDefinitionInfoService, IWorkflowActivator workflowActivator)
		{
			WorkflowDefinitionInfoService = workflowDefinitionInfoService;
			WorkflowActivator = workflowActivator;
		}

		#region IDynamicOperationInvoker members

		/// <summary>
		/// One slot per input and one per output, in that order, so two inputs and one output give
		/// a three-element array.
		/// </summary>
		public object[] AllocateInputs()
		{
			return new object[GetInputsLength() + GetOutputsLength()];
		}

		public object Invoke(object instance, object[] inputs, out object[] outputs)
		{
			try
			{
				// Runs before the count check because that check and the input mapping both read
				// InputParameters and OutputParameters.
				EnsureInitialized();
				EnsureInputParametersCountMatch(inputs);

				var workflowOperationResult = Invoke(GetWorkflowInvokeType(inputs), MergeInputVariables(inputs));
				return Return(workflowOperationResult, out outputs);
			}
			catch (Exception e)
			{
				// Logged with the version id and user id, then rethrown unchanged, so callers
				// still receive the same exception.
				Logger.LogError(WorkflowServices.BladPodczasWykonaniaProcesu0Uzytkownik1, e, VersionId, UserId);
				throw;
			}
		}

		public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
		{
			throw new NotSupportedException();
		}

		public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
		{
			throw new NotSupportedException();
		}

		public bool IsSynchronous => true;

		#endregion

		public Guid VersionId
		{
			get { return m_versionId; }
			// Each assignment queries the definition service and replaces both parameter arrays.
			set
			{
				m_versionId = value;
				var definitionInfo = WorkflowDefinitionInfoService.GetInfo(m_versionId);
				InputParameters = definitionInfo.InputParameters;
				OutputParameters = definitionInfo.OutputParameters;
			}
		}

		protected abstract WorkflowInvokeType GetWorkflowInvokeType(object[] inputs);

		protected virtual int GetInputsLength()
		{
			return InputParameters?.Length ?? 0;
		}

		private int GetInputsLength(object[] inputs)
		{
			// Inputs are the leading part of the array, so five elements with two declared outputs
			// leave three inputs.
			return inputs.Length - GetOutputsLength();
		}

		protected virtual int GetOutputsLength()
		{
			return OutputParameters?.Length ?? 0;
		}

		protected virtual void GetOutputs(WorkflowOperationResult operationResult, out object[] outputs)
		{
			// With no declared outputs the result state is never read, so its Lazy value is not
			// forced.
			if (GetOutputsLength() < 1)
			{
				outputs = new object[0];
				return;
			}

			INoAddDictionary<NameKey, object> outputVariables = GetOutVariables(operationResult);
			List<string> errors = new List<string>();

			// A count mismatch is thrown by the first ThrowIfAnyErrors before any values are
			// merged. The second call reports values that are missing or of the wrong type.
			if (GetOutputsLength() != outputVariables.Count)
			{
				errors.Add($"Output parameters mismatch.");
			}

			ParametersExtensions.ThrowIfAnyErrors(VersionId, errors, OutputParameters, outputVariables);
			outputs = ParametersExtensions.MergeOutputValues(outputVariables, OutputParameters, errors);
			ParametersExtensions.ThrowIfAnyErrors(VersionId, errors, OutputParameters, outputVariables);
		}

		private static INoAddDictionary<NameKey, object> GetOutVariables(WorkflowOperationResult operationResult)
		{
			// Reading Value forces the lazily produced state.
			return operationResult.State.Value.GetVariables().Output;
		}

		protected virtual WorkflowOperationResult Invoke(WorkflowInvokeType wortkflowInvokeType, IDictionary<string, object> mergedInputVariables)
		{
			// Each call gets a fresh id, which is also put into the wrapping exception so a failed
			// activation can be traced to its instance.
			Guid instanceId = Guid.NewGuid();
			try
			{
				var workflowActivationParameters = new WorkflowActivationParameters(
					instanceId,
					VersionId,
					UserId,
					wortkflowInvokeType,
					Priority.Normal,
					mergedInputVariables);

				var resultState = WorkflowActivator.Activate(workflowActivationParameters);
				return new WorkflowOperationResult(instanceId, resultState);
			}
			catch (Exception e)
			{
				throw new WorkflowActivationException(instanceId, string.Format(WorkflowServices.WystapilBladPodczasAktywacjiProcesu0IdInstancji1Blad2, VersionId, instanceId, e.Message), e);
			}
		}

		protected virtual void EnsureInputParametersCountMatch(object[] inputs)
		{
			// With two declared inputs and one output, a four-element array counts as three actual
			// inputs and throws.
			int actualParametersCount = GetInputsLength(inputs);
			int expectedParametersCount = GetInputsLength();

			if (expectedParametersCount != actualParametersCount)
			{
				throw new ArgumentException($"Arguments count mismatch. Expected '{expectedParametersCount}', actual '{actualParametersCount}'");
			}
		}

		protected virtual IDictionary<string, object> MergeInputVariables(object[] inputs)
		{
			return MergeInputVariables(0, inputs);
		}

		private object Return(WorkflowOperationResult operationResult, out object[] outputs)
		{
			GetOutputs(operationResult, out outputs);
			// The operation's return value is the new instance id, and the workflow's outputs
			// travel only through outputs.
			return operationResult.InstanceId;
		}

		private void EnsureInitialized()
		{
			if (VersionId == Guid.Empty)
			{
				throw new ArgumentException("VersionId is not initialized.");
			}
			if (InputParameters is null)
			{
				throw new ArgumentException("VersionId is not initialized --> input parameters is null.");
			}
			if (OutputParameters is null)
			{
				throw new ArgumentException("VersionId is not initialized --> output parameters is null.");
			}
		}

		protected Dictionary<string, object> MergeInputVariables(int startIndex, object[] inputs)
		{
			var result = new Dictionary<string, object>();
			// Position i maps to InputParameters[i - startIndex], and the loop stops at the output
			// boundary whatever startIndex is. Dictionary.Add throws if two input parameters share
			// a name.
			for (int i = startIndex; i < GetInputsLength(inputs); i++)
			{
				result.Add(InputParameters[i - startIndex].Name, inputs[i]);
			}
			return result;
		}

		/// <summary>
		/// Pairs the new instance id with its lazily evaluated state, which GetOutputs reads for
		/// output variables.
		/// </summary>
		public class WorkflowOperationResult
		{
			public WorkflowOperationResult(Guid instanceId, Lazy<IStateRepresentation> state)
			{
				InstanceId = instanceId;
				State = state;
			}

			public Guid InstanceId { get; set; }
			public Lazy<IStateRepresentation> State { get; set; }
		}
	}
}

/*
 * Maps a finished workflow's output variables onto a service operation's out-parameters.
 * MergeOutputValues collects values in declared order and records each problem in a shared error
 * list. ThrowIfAnyErrors then turns a non-empty list into one TargetException, whose message lists
 * the declared and passed parameters through the ParametersString, Quoted and Pair helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MappingsMechanismBLL.Utils;
using RentaRel.BusinessPlatform.Workflow.Variables;
using RentaRel.WorkflowStateMachine.Runtime.Variables.Collections;
using RentaRel.WorkflowStateMachine.Runtime.Variables.Keys;

namespace RentaRel.BusinessPlatform.Workflow.Services.ServiceModel.OperationInvokers
{
	internal static class ParametersExtensions
	{
		public static void ThrowIfAnyErrors(Guid versionId, List<string> errors, WorkflowParameterInfo[] outputParameters, INoAddDictionary<NameKey, object> outputVariables)
		{
			// An empty list means no problem was found, and the method returns without doing
			// anything.
			if (errors.Any())
			{
				string parametersInformation = $"method paramaters (count: {outputParameters.Length}): '{outputParameters.ParametersString()}', " +
											   $"passed parameters (count: {outputVariables.Count}): '{outputVariables.ParametersString()}'";

				throw new System.Reflection.TargetException($"Cannot get out-parameters for workflow version id: '{versionId}' ({parametersInformation}), errors: {string.Join(" | ", errors)}");
			}
		}

		public static object[] MergeOutputValues(INoAddDictionary<NameKey, object> outputVariables, WorkflowParameterInfo[] outputParameters, List<string> errors)
		{
			List<object> outputValues = new List<object>();
			var workflowParameterInfos = outputParameters;
			// The loop walks the declared parameters rather than the variables, so extra variables
			// are ignored and the result follows declaration order.
			foreach (var outputParameter in workflowParameterInfos)
			{
				string parameterInfo = $"out-parameter: '{outputParameter.Name}:{outputParameter.Type}'";

				if (!outputVariables.TryGetValue(NameKey.Create(outputParameter.Name), out object outputValue))
				{
					errors.Add($"Cannot find output parameter '{outputParameter.Name}' ({outputParameter.Type}) in latest version.");
					// A missing value is skipped, so the returned array comes out shorter than the
					// declared list. Callers must check errors before using the array.
					continue;
				}

				if (outputValue is DataElementInfo dataElementInfo)
				{
					// A data element is passed out as its Id rather than as the whole object.
					outputValue = dataElementInfo.Id;
				}

				var outputParameterType = outputParameter.Type.MakeNullableType();
				// A null value passes. Any other value must be an instance of the nullable form of
				// the declared type, so an Int32 parameter holding the string "5" records a
				// mismatch and the value is not added.
				if ((outputValue != null) && (!(outputParameterType.IsInstanceOfType(outputValue))))
				{
					errors.Add(string.Format("{0} value ('{1}:{2}') does not match.", parameterInfo, (outputValue?.GetType().ToString() ?? "<object>"), outputValue ?? "<null_value>"));
				}
				else
				{
					outputValues.Add(outputValue);
				}
			}

			return outputValues.ToArray();
		}

		public static string ParametersString(this IReadOnlyDictionary<NameKey, object> parameters)
		{
			string result = string.Join(", ", parameters.Select(i => Quoted(i.Key, i.Value)));

			// An empty set gives a placeholder so that the error message never shows an empty
			// list.
			if (string.IsNullOrWhiteSpace(result))
			{
				result = "<no_parameters_were_passed>";
			}
			return result;
		}

		public static string ParametersString(this WorkflowParameterInfo[] parameters)
		{
			string result = string.Join(", ", parameters.Select(i => Quoted(i.Name, i.Type)));

			if (string.IsNullOrWhiteSpace(result))
			{
				result = "<no_parameters_were_passed>";
			}
			return result;
		}

		public static string Quoted(string s)
		{
			return $"'{s}'";
		}

		public static string Quoted(object o1, object o2)
		{
			return "'" + Pair(o1, o2) + "'";
		}

		public static string Pair(object o1, object o2)
		{
			// For example, Quoted("Amount", null) gives "'Amount:<null>'".
			return $"{o1}:{o2 ?? "<null>"}";
		}
	}
}

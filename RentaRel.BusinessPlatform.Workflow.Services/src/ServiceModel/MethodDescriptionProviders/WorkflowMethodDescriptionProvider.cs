/*
 * Builds the method descriptions that a workflow version exposes as a service contract. The public
 * overload loads the version's definition, turns its input and output parameters into argument
 * descriptions, and passes them to the protected overload, which subclasses override to add
 * methods. This base class returns only Start and StartAsync.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MappingsMechanismBLL.Utils;
using RentaRel.archITekt.Core.ServiceModel.DynamicContract.Description;
using RentaRel.archITekt.Core.TemplateGeneration;

namespace RentaRel.BusinessPlatform.Workflow.Services.ServiceModel.MethodDescriptionProviders
{
	public class WorkflowMethodDescriptionProvider : IMethodDescriptionProvider
	{
		private readonly IWorkflowDefinitionInfoService _workflowDefinitionInfoService;

		public WorkflowMethodDescriptionProvider(IWorkflowDefinitionInfoService workflowDefinitionInfoService)
		{
			_workflowDefinitionInfoService = workflowDefinitionInfoService;
		}

		public virtual IDictionary<string, MethodDescription> GetMethodsForVersion(VersionServer.VersionInfo a_info)
		{
			var workflowDefinitionInfo = _workflowDefinitionInfoService.GetInfo((Guid) a_info.Id);

			var inputParameters = workflowDefinitionInfo.InputParameters.Select(param => CreateArgumentDescription(param)).ToArray();
			var outputParameters = workflowDefinitionInfo.OutputParameters.Select(param => CreateArgumentDescription(param, true)).ToArray();

			// allParameters lists the inputs first and the outputs after them, the order the
			// operation invoker uses to split its argument array.
			return GetMethodsForVersion(a_info, inputParameters, outputParameters, inputParameters.Concat(outputParameters).ToArray());
		}

		protected virtual IDictionary<string, MethodDescription> GetMethodsForVersion(VersionServer.VersionInfo a_info, ArgumentDescription[] inputParameters, ArgumentDescription[] outputParameters, ArgumentDescription[] allParameters)
		{
			// Start takes every parameter, outputs included, and returns a Guid. StartAsync takes
			// only the inputs.
			return new ReadOnlyDictionary<string, MethodDescription>(
				new Dictionary<string, MethodDescription>
				{
					[Strings.Start] = new MethodDescription(GetMethodName(Strings.Start, a_info.Name), typeof(Guid), allParameters),
					[Strings.StartAsync] = new MethodDescription(GetMethodName(Strings.StartAsync, a_info.Name), typeof(Guid), inputParameters)
				});
		}

		private static ArgumentDescription CreateArgumentDescription(WorkflowParameterInfo param, bool isOut = false)
		{
			var parameterType = param.Type;

			// Output arguments go through MakeNullableType whatever the parameter declares, while
			// inputs do so only when marked IsNullable.
			if (param.IsNullable || isOut)
			{
				parameterType = parameterType.MakeNullableType();
			}
			var argumentDescription = new ArgumentDescription(param.Name, parameterType) {IsOut = isOut};
			return argumentDescription;
		}

		// ReSharper disable once InconsistentNaming
		public static string GetMethodName(string a_prefix, string a_name)
		{
			// Joins the prefix and the formatted version name with an underscore, so the prefix
			// "Start" gives "Start_" followed by FormatMethodName's result.
			return a_prefix + "_" + TextTemplateGeneratorBase.FormatMethodName(a_name);
		}

		/// <summary>
		/// These serve as dictionary keys, as method name prefixes and as the names of the extra
		/// continue arguments.
		/// </summary>
		public static class Strings
		{
			public const string Start = "Start";
			public const string Continue = "Continue";
			public const string StartAsync = "StartAsync";
			public const string ContinueAsync = "ContinueAsync";
			public const string InstanceId = "InstanceId";
			public const string ActionCode = "ActionCode";
		}
	}
}

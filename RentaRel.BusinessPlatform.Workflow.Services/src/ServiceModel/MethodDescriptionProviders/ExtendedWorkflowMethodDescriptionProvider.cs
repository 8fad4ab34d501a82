/*
 * Adds Continue and ContinueAsync operations for a workflow version to the Start and StartAsync
 * pair that the base provider builds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RentaRel.archITekt.Core.ServiceModel.DynamicContract.Description;

namespace RentaRel.BusinessPlatform.Workflow.Services.ServiceModel.MethodDescriptionProviders
{
	public sealed class ExtendedWorkflowMethodDescriptionProvider : WorkflowMethodDescriptionProvider
	{
		public ExtendedWorkflowMethodDescriptionProvider(IWorkflowDefinitionInfoService workflowDefinitionInfoService) : base(workflowDefinitionInfoService) { }

		protected override IDictionary<string, MethodDescription> GetMethodsForVersion(VersionServer.VersionInfo a_info, ArgumentDescription[] inputParameters, ArgumentDescription[] outputParameters, ArgumentDescription[] allParameters)
		{
			var methods = base.GetMethodsForVersion(a_info, inputParameters, outputParameters, allParameters);

			// Both continue methods lead with these two arguments. Continue appends the output
			// parameters so that results come back, while ContinueAsync takes only these two.
			ArgumentDescription[] extendedParameters =
			{
				new ArgumentDescription(Strings.InstanceId, typeof(Guid)),
				new ArgumentDescription(Strings.ActionCode, typeof(string))
			};

			// The base result is copied into a new dictionary before the two entries are added.
			// Their keys differ from Start and StartAsync, so the base entries are kept.
			return
				new ReadOnlyDictionary<string, MethodDescription>(new Dictionary<string, MethodDescription>(methods)
				{
					[Strings.Continue] = new MethodDescription(GetMethodName(Strings.Continue, a_info.Name), typeof(void), extendedParameters.Concat(outputParameters).ToArray()),
					[Strings.ContinueAsync] = new MethodDescription(GetMethodName(Strings.ContinueAsync, a_info.Name), typeof(void), extendedParameters),
				});
		}
	}
}

/*
 * WCF operation extension used during client code generation to drop one variant of each generated
 * operation method from the proxy's CodeDOM type. In sync-suppressing mode it deletes the
 * synchronous method, and in task-suppressing mode it deletes the task-based method. The surviving
 * variant receives the removed method's custom attributes and comments. Its IOperationBehavior
 * members do nothing, so the type affects generated code only, not runtime behavior.
 */
using System.CodeDom;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities.Services.Wcf.ServiceGeneration
{
    internal class SuppressCodeMethodOperationExtension : IOperationBehavior, IOperationContractGenerationExtension
    {
        private readonly SuppressionMode _suppressionMode;

        public SuppressCodeMethodOperationExtension(SuppressionMode suppressionMode)
        {
            _suppressionMode = suppressionMode;
        }

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
        }

        public void Validate(OperationDescription operationDescription)
        {
        }

        /// <summary>
        /// Skips contexts without a declaring type; any suppression mode other than the two handled
        /// cases leaves the generated members untouched.
        /// </summary>
        public void GenerateOperation(OperationContractGenerationContext context)
        {
            var declaringType = context.DeclaringType;
            if (declaringType == null)
                return;

            switch (_suppressionMode)
            {
                case SuppressionMode.SuppressSync:
                    // The removed sync method's extra attributes and comments are moved onto the
                    // Begin method, or the task method when there is no Begin method, so they are not lost.
                    if (TryRemoveMemberMethod(declaringType.Members, context.SyncMethod) && (context.BeginMethod ?? context.TaskMethod) != null)
                        CopyMethodProperties(context.BeginMethod ?? context.TaskMethod, context.SyncMethod);
                    break;
                case SuppressionMode.SuppressTask:
                    // The removed task method's attributes and comments are moved onto the sync
                    // method.
                    if (TryRemoveMemberMethod(declaringType.Members, context.TaskMethod))
                        CopyMethodProperties(context.SyncMethod, context.TaskMethod);
                    break;
            }
        }

        /// <summary>
        /// Removes the first member that is the very same object instance as the given method,
        /// comparing by reference rather than by equality. It returns whether anything was removed,
        /// which lets callers copy properties only after an actual removal.
        /// </summary>
        private static bool TryRemoveMemberMethod(CodeTypeMemberCollection members, CodeMemberMethod methodToRemove)
        {
            for (var i = 0; i < members.Count; i++)
            {
                if (!ReferenceEquals(members[i], methodToRemove))
                    continue;

                members.RemoveAt(i);
                return true;
            }

            return false;
        }

        private static void CopyMethodProperties(CodeMemberMethod destinationMethod, CodeMemberMethod sourceMethod)
        {
            foreach (CodeAttributeDeclaration attribute in sourceMethod.CustomAttributes)
            {
                // OperationContractAttribute is skipped so the destination keeps only its own
                // operation contract rather than gaining a second one.
                if (attribute.Name != typeof(OperationContractAttribute).FullName)
                    destinationMethod.CustomAttributes.Add(attribute);
            }

            destinationMethod.Comments.AddRange(sourceMethod.Comments);
        }
    }
}

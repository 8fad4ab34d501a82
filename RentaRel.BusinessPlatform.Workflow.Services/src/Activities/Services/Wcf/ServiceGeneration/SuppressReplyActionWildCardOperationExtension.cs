/*
 * WCF operation extension used during client code generation for operations whose reply message
 * has the wildcard action "*". For such operations it strips the ReplyAction argument from the
 * OperationContract attribute on each generated variant that exists: the Begin, task and sync
 * methods. Its IOperationBehavior members are empty, so it changes generated code only.
 */
using System;
using System.CodeDom;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities.Services.Wcf.ServiceGeneration
{
    internal class SuppressReplyActionWildCardOperationExtension : IOperationBehavior, IOperationContractGenerationExtension
    {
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

        public void GenerateOperation(OperationContractGenerationContext context)
        {
            // Only an output message whose action is exactly "*" triggers removal; operations with
            // a concrete reply action keep their generated attributes.
            if (!HasWildCardReplyAction(context.Operation.Messages))
                return;

            if (context.BeginMethod != null)
                RemoveReplyAction(context.BeginMethod);
            if (context.TaskMethod != null)
                RemoveReplyAction(context.TaskMethod);
            if (context.SyncMethod != null)
                RemoveReplyAction(context.SyncMethod);
        }

        private bool HasWildCardReplyAction(MessageDescriptionCollection messages)
        {
            return messages.Any(messageDescription =>
                messageDescription.Direction == MessageDirection.Output && messageDescription.Action == WildCard);
        }

        private void RemoveReplyAction(CodeMemberMethod method)
        {
            // Pairs each OperationContract attribute with each of its arguments and takes the
            // first pair whose argument is named ReplyAction. The attribute is kept in the pair so
            // the argument can be removed from that attribute's own argument collection.
            var operationContractAttribute =
            (
                from attribute in method.CustomAttributes.OfType <CodeAttributeDeclaration>()

                where attribute.Name == typeof (OperationContractAttribute).FullName
                from argument in attribute.Arguments.OfType <CodeAttributeArgument>()
                select new Tuple <CodeAttributeDeclaration, CodeAttributeArgument>(attribute, argument)
            )
                .FirstOrDefault(
                item => item.Item2.Name == ReplyAction);

            // A method without an OperationContract attribute or without a ReplyAction argument
            // yields null and is left unchanged.
            operationContractAttribute?.Item1.Arguments.Remove(operationContractAttribute.Item2);
        }
        private const string WildCard = "*";
        private const string ReplyAction = "ReplyAction";
    }
}

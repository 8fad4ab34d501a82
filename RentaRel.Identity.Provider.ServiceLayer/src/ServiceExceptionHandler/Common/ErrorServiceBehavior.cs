/*
 * A WCF service behavior, usable as an attribute, that ties one fault type to a whole service.
 * Validate checks that the chosen type implements IFault and that every operation outside metadata
 * exchange endpoints declares it as a fault contract. ApplyDispatchBehavior then attaches an
 * ErrorHandler for that type to each non-metadata channel dispatcher, so unhandled exceptions
 * become faults of the declared type. With the default NoFault type, no fault contracts are
 * required.
 */
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using ServiceExceptionHandler.Fault;
using ServiceExceptionHandler.Fault.Impl;


namespace ServiceExceptionHandler.Common
{
    public class ErrorServiceBehavior : System.Attribute, IServiceBehavior
    {
        private const string METADATA_EXCHANGE_HTTP_BINDING = "MetadataExchangeHttpBinding";
        private const string IMETADATA_EXCHANGE = "IMetadataExchange";
        private const string MEX = "/mex";
        private const string OPERATION_CONTRACT_FAULT_TYPE_INCONSISTENCY_1 = @"ErrorServiceBehavior requires a FaultContractAttribute(typeof({0})) in each operation contract. 
            The operation [{1}] contains no FaultContractAttribute.";
        private const string OPERATION_CONTRACT_FAULT_TYPE_INCONSISTENCY_2 = @"ErrorServiceBehavior requires a FaultContractAttribute (typeof({0})) in an operation contract. 
            The operation [{1}] contains wrong fault type in FaultContractAttribute.";
        private const string DECLARED_FAULT_TYPE_INCONSISTENCY = "FaultType has to be child type of {0} type";

        public ErrorServiceBehavior()
        {
            // NoFault is the default, and it turns off the per-operation fault contract checks.
            FaultType = typeof(NoFault);
        }

        public Type FaultType
        {
            get;
            set;
        }

        /// <summary>
        /// An exception thrown here stops the service host from opening. FaultType needs a public
        /// parameterless constructor, because Activator.CreateInstance builds a throwaway instance
        /// just to test it against IFault. A null FaultType makes that call throw.
        /// </summary>
        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            //FaultType has to implement IFault interface
            if (!(Activator.CreateInstance(FaultType) is IFault))
            {
                throw new InvalidOperationException(String.Format(DECLARED_FAULT_TYPE_INCONSISTENCY, typeof(IFault).FullName));
            }

            foreach (ServiceEndpoint endpoint in serviceDescription.Endpoints)
            {
                // Metadata exchange endpoints are skipped. They are recognised by the
                // IMetadataExchange contract name or by a contract namespace containing "/mex",
                // both compared ignoring case.
                if (!endpoint.Contract.Name.Equals(IMETADATA_EXCHANGE, StringComparison.OrdinalIgnoreCase) &&
                    !endpoint.Contract.Namespace.Contains(MEX, StringComparison.OrdinalIgnoreCase))
                {
                    foreach (OperationDescription operation in endpoint.Contract.Operations)
                    {
                        //Operation has no fault contracts
                        if (operation.Faults == null || operation.Faults.Count == 0)
                        {
                            //ErrorServiceBehaviour requires at least one fault contract in each operation contract
                            if (FaultType != typeof(NoFault))
                            {
                                // Example: with FaultType set to a custom fault, an operation with
                                // no FaultContract at all fails here, and the message names that
                                // operation.
                                throw new InvalidOperationException(String.Format(OPERATION_CONTRACT_FAULT_TYPE_INCONSISTENCY_1, FaultType.FullName, operation.Name));
                            }
                        }
                        //There was some fault contracts in operation attributes
                        else
                        {
                            // One fault contract whose detail type equals FaultType is enough.
                            // Other fault types declared on the same operation are allowed.
                            bool isFaultTypeValid = false;
                            foreach (FaultDescription faultDescription in operation.Faults)
                            {
                                if (faultDescription.DetailType.Equals(FaultType))
                                {
                                    isFaultTypeValid = true;
                                }
                            }

                            //ErrorServiceBehaviour requires same fault type through all service
                            if (!isFaultTypeValid && FaultType != typeof(NoFault))
                            {
                                throw new InvalidOperationException(String.Format(OPERATION_CONTRACT_FAULT_TYPE_INCONSISTENCY_2, FaultType.FullName, operation.Name));
                            }
                        }
                    }
                }
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
            //NO IMPLEMENTATION REQUIED
        }

        /// <summary>
        /// The same metadata exchange exclusion is applied here by binding name and listener
        /// address. Every other dispatcher gets its own ErrorHandler built from FaultType.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher channelDispatcher in serviceHostBase.ChannelDispatchers)
            {
                if (!channelDispatcher.BindingName.Contains(METADATA_EXCHANGE_HTTP_BINDING, StringComparison.OrdinalIgnoreCase) &&
                    !channelDispatcher.Listener.Uri.AbsoluteUri.Contains(MEX, StringComparison.OrdinalIgnoreCase))
                {
                    channelDispatcher.ErrorHandlers.Add(new ErrorHandler(FaultType));
                }
            }
        }
    }
}

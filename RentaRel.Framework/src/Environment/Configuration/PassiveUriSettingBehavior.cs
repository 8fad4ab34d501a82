/*
 * A WCF service behavior that records the service's address as EnvNode.Default.PassiveUri, which
 * TalkToRegistry then writes to the registry. It acts only while binding parameters are added, and
 * CreateBehavior returns the element itself.
 */
namespace RentaRel.Framework.Environment.Configuration {

using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;

public class PassiveUriSettingBehavior : BehaviorExtensionElement, IServiceBehavior {
    public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase) { }

    public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters) {
        try {
            // An address already set is kept; otherwise the first base address is used, then the
            // first endpoint's URI. Exceptions go to the trace and are swallowed, so the host
            // keeps opening.
            if (string.IsNullOrEmpty(EnvNode.Default.PassiveUri) && serviceHostBase.BaseAddresses.Count > 0)
                EnvNode.Default.PassiveUri = serviceHostBase.BaseAddresses[0].ToString();
            if (string.IsNullOrEmpty(EnvNode.Default.PassiveUri) && endpoints.Count > 0)
                EnvNode.Default.PassiveUri = endpoints[0].Address.Uri.ToString();
        }
        catch (Exception e) {
            Trace.WriteLine(e);
        }
    }

    public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase) { }

    protected override object CreateBehavior() { return this; }

    public override Type BehaviorType { get { return typeof(PassiveUriSettingBehavior); } }
}

}

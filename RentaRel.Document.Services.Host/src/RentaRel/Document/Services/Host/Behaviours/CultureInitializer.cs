/*
 * Applies one fixed culture to every WCF operation call on the thread that dispatches it, then
 * restores the thread's earlier culture. The endpoint behavior adds an initializer to each
 * dispatch operation. BeforeInvoke saves the current CurrentCulture and sets both cultures. WCF
 * passes the saved value back to AfterInvoke as its state.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
namespace RentaRel.Document.Services.Host.Behaviours
{
    [ExcludeFromCodeCoverage]
    class CultureInitializer : ICallContextInitializer
    {
        private CultureInfo _cultureInfo;

        public CultureInitializer(CultureInfo cultureInfo)
        {
            _cultureInfo = cultureInfo;
        }

        public object BeforeInvoke(InstanceContext instanceContext, IClientChannel clientChannel, Message msg)
        {
            // Only CurrentCulture is saved, so AfterInvoke restores the UI culture to this same
            // value too.
            var originalCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = _cultureInfo;
            Thread.CurrentThread.CurrentUICulture = _cultureInfo;
            // WCF keeps this return value and hands it to AfterInvoke once the operation finishes.
            return originalCulture;
        }

        public void AfterInvoke(object state)
        {
            Thread.CurrentThread.CurrentCulture = state as CultureInfo;
            Thread.CurrentThread.CurrentUICulture = state as CultureInfo;
        }
    }

    [ExcludeFromCodeCoverage]
    class CultureInitializerBehavior : IEndpointBehavior
    {
        private CultureInfo _cultureInfo;

        public CultureInitializerBehavior(CultureInfo cultureInfo)
        {
            _cultureInfo = cultureInfo;
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.ClientRuntime clientRuntime) { }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

        /// <summary>
        /// WCF calls this while the host opens, so only operations present at that moment get an
        /// initializer. ApplyClientBehavior is empty, so client proxies keep their own culture.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            foreach (var operation in endpointDispatcher.DispatchRuntime.Operations)
                operation.CallContextInitializers.Add(new CultureInitializer(_cultureInfo));
        }

        public void Validate(ServiceEndpoint endpoint) { }
    }
}

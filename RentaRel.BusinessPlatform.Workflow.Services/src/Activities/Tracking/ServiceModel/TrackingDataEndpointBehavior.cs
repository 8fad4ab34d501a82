using System;
using System.ServiceModel.Configuration;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;


namespace RentaRel.BusinessPlatform.Workflow.Services.Activities.Tracking.ServiceModel
{
	/// <summary>
	/// Adds tracking data to workflow context.
	/// </summary>
	public sealed class TrackingDataEndpointBehavior : BehaviorExtensionElement, IEndpointBehavior
	{
		/// <summary>
		/// Gets the type of behavior.
		/// </summary>
		public override Type BehaviorType
		{
			// Configuration uses this type to find the behavior named in a behavior extension
			// element.
			get { return typeof(TrackingDataEndpointBehavior); }
		}

		/// <summary>
		/// Implement to pass data at runtime to bindings to support custom behavior.
		/// </summary>
		/// <param name="endpoint">The endpoint to modify.</param>
		/// <param name="bindingParameters">The objects that binding elements require to support the behavior.</param>
		public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
		{
		}

		/// <summary>
		/// Implements a modification or extension of the client across an endpoint.
		/// </summary>
		/// <param name="endpoint">The endpoint that is to be customized.</param>
		/// <param name="clientRuntime">The client runtime to be customized.</param>
		public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
		{
			// A new inspector per client runtime; it keeps no state of its own, so nothing is
			// shared between endpoints.
			var trackingDataMessageInspector = new TrackingDataClientMessageInspector();

			// Only the client side is extended; the dispatch, binding and validation hooks are
			// left empty, so services hosting this behavior record nothing.
			clientRuntime.MessageInspectors.Add(trackingDataMessageInspector);
		}

		/// <summary>
		/// Implements a modification or extension of the service across an endpoint.
		/// </summary>
		/// <param name="endpoint">The endpoint that exposes the contract.</param>
		/// <param name="endpointDispatcher">The endpoint dispatcher to be modified or extended.</param>
		public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
		{
		}

		/// <summary>
		/// Implement to confirm that the endpoint meets some requirement for proper execution and throws an exception if validation fails.
		/// </summary>
		/// <param name="endpoint">The endpoint to validate.</param>
		public void Validate(ServiceEndpoint endpoint)
		{
		}

		/// <summary>
		/// When implemented in a derived class, creates a custom behavior extension.
		/// </summary>
		/// <returns>Returns an instance of the custom behavior extension.</returns>
		protected override object CreateBehavior()
		{
			// Configuration creates behaviors through this factory, so each endpoint gets its own
			// instance.
			return new TrackingDataEndpointBehavior();
		}
	} // TrackingDataEndpointBehavior
}

using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities.Tracking.ServiceModel
{
	/// <summary>
	/// Adds tracking data to workflow context.
	/// </summary>
	internal sealed class TrackingDataClientMessageInspector : IClientMessageInspector
	{
		/// <summary>
		/// Invoked after the client receives a reply message before that message is passed to the message logic.
		/// </summary>
		/// <param name="reply">The message to be inspected. The message can be modified if desired.</param>
		/// <param name="correlationState">Correlation state data.</param>
		public void AfterReceiveReply(ref global::System.ServiceModel.Channels.Message reply, object correlationState)
		{
			// The inspector is shared by every call through the endpoint, so the process context
			// is read on each message rather than held.
			var current = WorkflowContext.CurrentProcess;
			if (current.State == null)
			{
				// Calls made outside a tracked process are passed through without recording
				// anything.
				return;
			}

			// correlationState is the guid returned by BeforeSendRequest, so the BEGIN and END
			// markers of a reply carry the same id as its request.
			current.State.TrackingData.AddOutput(string.Format("<!-- [{0:o}] BEGIN REPLY {1} MESSAGE -->", global::System.DateTime.UtcNow, correlationState) + global::System.Environment.NewLine + string.Format("{0}", reply) + global::System.Environment.NewLine + string.Format("<!-- END REPLY {0} MESSAGE -->", correlationState));
		}

		/// <summary>
		/// Invoked before the client sends a request message.
		/// </summary>
		/// <param name="request">The message to be sent client.</param>
		/// <param name="channel">The client channel.</param>
		/// <returns>Tracking guid.</returns>
		public object BeforeSendRequest(ref global::System.ServiceModel.Channels.Message request, global::System.ServiceModel.IClientChannel channel)
		{
			var current = WorkflowContext.CurrentProcess;
			if (current.State == null)
			{
				return null;
			}

			// A fresh guid per request pairs this request with its reply in the tracking output.
			var guid = global::System.Guid.NewGuid();

			current.State.TrackingData.AddInput(string.Format("<!-- [{0:o}] BEGIN REQUEST {1} MESSAGE TO {2} -->", global::System.DateTime.UtcNow, guid, channel.RemoteAddress.Uri) + global::System.Environment.NewLine + string.Format("{0}", request) + global::System.Environment.NewLine + string.Format("<!-- END REQUEST {0} MESSAGE -->", guid));
			// WCF hands this value back to AfterReceiveReply as correlationState.
			return guid;
		}
	}
}

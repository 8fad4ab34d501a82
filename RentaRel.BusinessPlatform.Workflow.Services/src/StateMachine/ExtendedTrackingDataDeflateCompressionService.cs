using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.WorkflowStateMachine.Impl.Tracking.Compression;

namespace RentaRel.BusinessPlatform.Workflow.Services.StateMachine
{
    /// <summary>
    /// Extends the state machine tracking deflate compression service to support compression parameter from service configuration.
    /// </summary>
    public class ExtendedTrackingDataDeflateCompressionService : TrackingDataDeflateCompressionService
    {
        /// <summary>
        /// Takes the compression parameters from the service configuration instead of the base
        /// class defaults.
        /// </summary>
        public ExtendedTrackingDataDeflateCompressionService(IWorkflowServicesConfiguration a_configuration) 
            : base (a_configuration.TrackingCompressionParameters)
        {
        }
    }
}

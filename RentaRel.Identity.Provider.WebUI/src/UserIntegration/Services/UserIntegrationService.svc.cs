/*
 * Serves a syndication feed in Atom 1.0 format. Each call resolves an IFeedService through
 * ObjectBuilder, asks it for a feed from the given start time and wraps that feed in an
 * Atom10FeedFormatter. The ErrorServiceBehavior attribute names UserIntegrationServiceFault as its
 * fault type.
 */
using System.Diagnostics.CodeAnalysis;
using UserIntegration.ServiceLayer.Interface;
using System.ServiceModel.Activation;
using System.ServiceModel.Syndication;
using ServiceExceptionHandler.Common;
using UserIntegration.Services.FaultContracts;
using RentaRel.Framework;
using RentaRel.Framework.Data.ServiceModel;

namespace UserIntegration.Services
{
    [HasDataContext]
   [ErrorServiceBehavior(FaultType = typeof(UserIntegrationServiceFault))] 
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class UserIntegrationService : IUserIntegrationServicesContract
    {
        /// <summary>
        /// Nothing is cached here, so ObjectBuilder is asked again on every access.
        /// </summary>
        private IFeedService FeedService
        {
            get
            {
                return ObjectBuilder.GetInstance<IFeedService>();
            }
        }
        [SuppressMessage("Usage", "VSTHRD102:Implement internal logic asynchronously", Justification = "<Pending>")]
        [SuppressMessage("Performance", "CA1822:Mark members as static", Justification = "<Pending>")]
        public Atom10FeedFormatter GetArticleInfoAtomDate(System.DateTime a_startTime)
        {
            return new Atom10FeedFormatter(this.FeedService.GetSyndicationFeed(a_startTime));
        }
    }
}

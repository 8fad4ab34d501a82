/*
 * Exposes feed item providers and builds a SyndicationFeed for a given DateTime.
 */
using History.ServiceLayer.Versions;
using System;
using System.Collections.Generic;
using System.ServiceModel.Syndication;

namespace UserIntegration.ServiceLayer.Interface
{
    public interface IFeedService
    {
        IEnumerable<IFeedItemProvider> GetProviders();
        SyndicationFeed GetSyndicationFeed(DateTime a_dateTime);
    }
}

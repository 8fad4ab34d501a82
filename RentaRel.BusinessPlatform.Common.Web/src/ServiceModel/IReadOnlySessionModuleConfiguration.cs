/*
 * Application configuration that gives a collection of handler address strings.
 */
using System.Collections.Generic;

using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Common.Web.ServiceModel
{
    public interface IReadOnlySessionModuleConfiguration : IApplicationConfiguration
    {
        ICollection<string> HandlerAddresses { get; }
    }
}

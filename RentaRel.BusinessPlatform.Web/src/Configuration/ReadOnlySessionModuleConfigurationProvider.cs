/*
 * Gives the Web element an IReadOnlySessionModuleConfiguration whose handler address list starts
 * empty; callers fill it through the returned collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RentaRel.BusinessPlatform.Common.Web.ServiceModel;
using RentaRel.Framework.Composition.Configuration;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;

// ReSharper disable CheckNamespace

namespace RentaRel.BusinessPlatform.Web.Configuration
{
    [PlatformConfigMetadata(PlatformElementType.Web, typeof(IReadOnlySessionModuleConfiguration))]
    internal sealed class ReadOnlySessionModuleConfigurationProvider : IReadOnlySessionModuleConfiguration
    {
        private readonly Collection<string> m_Addresses = new Collection<string>();

        /// <summary>
        /// Returns the same mutable instance each time, so addresses added by any caller stay for
        /// the provider's lifetime.
        /// </summary>
        public ICollection<string> HandlerAddresses
        {
            get { return m_Addresses; }
        }
    }
}

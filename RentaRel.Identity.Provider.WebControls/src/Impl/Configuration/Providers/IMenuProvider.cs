using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using RentaRel.Identity.Provider.WebControls.Impl.Caches;

namespace RentaRel.Identity.Provider.WebControls.Impl.Configuration.Providers
{
    /// <summary>
    /// Interface for obtaining the menu structure
    /// </summary>
    public interface IMenuProvider
    {
        /// <summary>
        /// Loads the menu items and redirect addresses for the navigation menu structure
        /// </summary>
        void LoadMenuItems(ref Dictionary<string, Collection<WebMenuItem>> aWebMenuItems, ref Dictionary<Guid, PageRedirectElement> aRedirectAddresses);
    }
}

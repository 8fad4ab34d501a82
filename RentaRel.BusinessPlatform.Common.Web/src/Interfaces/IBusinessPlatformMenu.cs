using System;
using RentaRel.Framework.Mvc.Features.Layout.ViewModels;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Common.Web.Interfaces
{
    /// <summary>
    /// Bp compliant menu.
    /// </summary>
    public interface IBusinessPlatformMenu
    {
        /// <summary>
        /// Gets <see cref="Guid"></see> of current menu. Can be null.
        /// </summary>
        Guid? CurrentMenuId { get; }

        /// <summary>
        /// Gets start page appropiate for current menu item and given version id.
        /// </summary>
        /// <param name="versionId">Target version id.</param>
        string GetStartPage(VersionId versionId);

        /// <summary>
        /// Gets application menu.
        /// </summary>
        MenuViewModel GetApplicationMenu();
    }
}

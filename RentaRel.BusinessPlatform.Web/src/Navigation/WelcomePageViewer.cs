/*
 * Navigation control for the welcome page. It has no element identifier, so NavigationElementId is
 * always Guid.Empty. Its WelcomeViewer is created on the first access of View and reused
 * afterwards.
 */
using System;
using RentaRel.BusinessPlatform.Web.Controls.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;

namespace RentaRel.BusinessPlatform.Web.Navigation
{
    public class WelcomePageViewer : ElementViewerNavigationControl<WelcomeViewer, WelcomeNavigationData>
    {   
        private WelcomeViewer _customViewer;

        public override Guid NavigationElementId
        {
            get { return Guid.Empty; }
        }

        public override WelcomeViewer View
        {
            get { return _customViewer ?? (_customViewer = new WelcomeViewer()); }
        }
    }
}

/*
 * Hosts a List control as the navigation view for list elements and reports list identifiers for
 * error handling. The list is created with the control and added as a child in OnInit. Its
 * identifiers come from DisplayInfo.
 */
using System;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Lists.Web.CustomControls;
using RentaRel.BusinessPlatform.Web.Controls.Navigation;
using RentaRel.BusinessPlatform.Web.Exceptions;
using RentaRel.BusinessPlatform.Web.Navigation.Interfaces.Controls;
using System.Collections.Generic;
using RentaRel.VersionServer;
using RentaRel.BusinessPlatform.Common.Navigation.Data;

namespace RentaRel.BusinessPlatform.Web.Navigation
{
    /// <summary>
    /// Kontrolka s³u¿¹ca do prezentacji list.
    /// Element musi posiadaæ VersionId listy oraz ParentElementId
    /// </summary>
    public class NavigableListViewer : ElementViewerNavigationControl<List, ListNavigationData>, IListNavigationControl
    {
        private readonly List _dlcList = new List();

        public override List View
        {
            get { return _dlcList; }
        }

        public override Guid NavigationElementId
        {
            // Gives Guid.Empty while no DisplayInfo is set.
            get { return DisplayInfo?.ListId.Id ?? Guid.Empty; }
        }

        protected override void OnInit(EventArgs a_e)
        {
            base.OnInit(a_e);
            // Adding the list as a child control places it in this control's tree after base
            // initialization.
            Controls.Add(_dlcList);
        }

        public Dictionary<string, string> GetErrorContext()
        {
            // Both checks tolerate a missing DisplayInfo, which yields an empty dictionary. The
            // parent identifier is reported under the key "ParentElementId".
            var context = new Dictionary<string, string>();
            if (DisplayInfo?.ListId != null)
            {
                context.Add("ListId", DisplayInfo.ListId.Id.ToString());
            }
            if (DisplayInfo?.ParentId != null)
            {
                context.Add("ParentElementId", DisplayInfo.ParentId.ToString());
            }
            return context;
        }
    }
}

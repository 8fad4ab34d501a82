/*
 * Hosts a FormViewer as the navigation view for form elements and reports form identifiers for
 * error handling. The viewer is created with the control and added to its child controls in
 * OnInit. NavigationElementId and GetErrorContext read the form and element identifiers from
 * DisplayInfo.
 */
using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Forms.Web;
using RentaRel.BusinessPlatform.Web.ConfigHelpers;
using RentaRel.BusinessPlatform.Web.Controls.Navigation;
using RentaRel.BusinessPlatform.Web.Exceptions;
using RentaRel.BusinessPlatform.Web.Navigation.Interfaces.Controls;
using RentaRel.BusinessPlatform.Common.Navigation.Data;

namespace RentaRel.BusinessPlatform.Web.Navigation
{
    /// <summary>
    /// Kontrolka s³u¿¹ca wyœwietleniu formularza uzupe³njeniu danych.
    /// Element musi posiadaæ VersionId oraz ElementId
    /// </summary>
    public class NavigableFormViewer : ElementViewerNavigationControl<FormViewer, FormNavigationData>, IFormNavigationControl
    {
        private readonly FormViewer _dfDisplay = new FormViewer();

        public override FormViewer View
        {
            get { return _dfDisplay; }
        }

        public override Guid NavigationElementId
        {
            // Gives Guid.Empty while no DisplayInfo is set.
            get { return DisplayInfo?.FormId.Id ?? Guid.Empty; }
        }

        protected override void OnInit(EventArgs a_e)
        {
            base.OnInit(a_e);
            // Adding the viewer as a child control places it in this control's tree after base
            // initialization.
            Controls.Add(_dfDisplay);
        }

        public Dictionary<string, string> GetErrorContext()
        {
            // "FormId" and "ElementId" are added only for identifiers that are set, so the
            // dictionary may be empty.
            var context = new Dictionary<string, string>();
            if (DisplayInfo.FormId != null)
            {
                context.Add("FormId", DisplayInfo.FormId.Id.ToString());
            }

            if (DisplayInfo.ElementId != null)
            {
                context.Add("ElementId", DisplayInfo.ElementId.ToString());
            }
            return context;
        }
    }
}

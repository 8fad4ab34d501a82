/*
 * Builds the rights-management page as nested panels styled as a portlet. An outer panel holds a
 * wrapper, which holds a title panel with the localized heading and a content panel with a
 * RightsMappingControl. Handler then puts this tree in place of the master form's contents.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers;
using RentaRel.BusinessPlatform.Web.Controls.Rights;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Application.Contracts;

namespace RentaRel.BusinessPlatform.Web.Controls.Pages
{
    public class RightsMapping : PageHandlers.Handler<PageHandlers.RightsMappingHandler>
    {
        #region Public Properties

        public override string RelativeVirtualPath
        { get { return "~/Pages/RightsMapping.aspx"; } }

        #endregion

        #region Protected Methods

        protected override List<Control> CreateControls()
        {
            var control = new Panel{CssClass = "a-rights-control portlet"};
            // The RightsMappingControl gets the fixed ID "rmc" and has view state turned off, so
            // its state is not carried across postbacks in view state.
            control.Controls.Add(new Panel
                {
                    CssClass = "portlet-wrapper",
                    Controls = {
                        new Panel{CssClass = "portlet-title", Controls = { new LiteralControl(Localization.ManagePermissions) } },
                        new Panel{CssClass = "portlet-content", Controls = { new RightsMappingControl { ID = "rmc", EnableViewState = false } } }
                    }
                });

            // Returns a single-element list whose root is the outer panel.
            return new List<Control>(new[] { control });

        }

        #endregion
    }
}

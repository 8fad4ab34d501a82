/*
 * Groups form fields in one container. It lays them out either as bootstrap table rows
 * (horizontal) or as a vertical panel sorted by placement. ControlUniqueId exposes the client id
 * of the group's single input field when that field can be identified unambiguously. At render
 * time, the group toggles a container class depending on whether any non-formula data-bound child
 * is read-only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Enums;
using RentaRel.BusinessPlatform.Forms.Web.Bootstrap;
using RentaRel.BusinessPlatform.Forms.Web.EventArguments;
using RentaRel.BusinessPlatform.Forms.Web.FormControls.Visitor;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(FormGroupDefinition))]
    public class WebFormGroup : WebBaseContainer
    {
        /// <summary>
        /// Cached result for ControlUniqueId; while it stays null, the lookup is repeated on every
        /// access.
        /// </summary>
        private string _controlUniqueId;
        private Panel m_groupPanel;

        /// <inheritdoc />
        public override string ValidClientId => ClientID;

        public FormGroupDefinition Definition => (FormGroupDefinition)base.Definition;

        /// <inheritdoc />
        protected override StylesHelper.DefaultClasses DefaultStyleClass => StylesHelper.DefaultClasses.FORM_GROUP;

        /// <inheritdoc />
        internal override bool AddWrapPanel => false;

        public string ControlUniqueId
        {
            get
            {
                if (_controlUniqueId == null)
                {
                    // Requires every child to have a distinct type name, so two controls of the
                    // same type leave the id null. Validation controls and labels are then
                    // ignored, and exactly one remaining field supplies its ValidClientId; zero or
                    // several give null.
                    if (ControlsOnContainer.Select(x => x.GetType().Name).Distinct().Count() == ControlsOnContainer.Count)
                    {
                        var fields = ControlsOnContainer.Where(x => !(x is WebValidationControl || x is Label)).ToList();
                        _controlUniqueId = fields.Count == 1 ? fields[0].ValidClientId : null;
                    }
                }

                return _controlUniqueId;
            }
        }

        public WebFormGroup(FormGroupDefinition formGroupDefinition)
            : base(formGroupDefinition)
        {
        }

        /// <inheritdoc />
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Forces the group visible on every load, overriding any earlier Visible setting.
            Visible = true;
        }

        /// <inheritdoc />
        protected override void FillControlCollection()
        {
            // Builds the children from the definition's control list instead of calling
            // base.FillControlCollection.
            FillControls(Definition.Controls);

            if (!Definition.IsVerticalLayout)
            {
                Bootstrap.Table table = new Bootstrap.Table();
                // The table rows are produced by CalculateFormColumns from the registered
                // children.
                table.Rows.AddRange(CalculateFormColumns(ControlsOnContainer, 12, -1));

                m_groupPanel = new Panel
                {
                    CssClass = StylesHelper.GetStyleFor(StylesHelper.DefaultClasses.GROUP_FORM),
                    Controls = { table }
                };
            }
            else
            {
                m_groupPanel = new Panel
                {
                    CssClass = StylesHelper.GetStyleFor(StylesHelper.DefaultClasses.GROUP_FORM) + " vertical"
                };

                // Sorts the child list in place by placement, so the vertical panel shows controls
                // in placement order rather than insertion order.
                ControlsOnContainer.Sort(WebBootstrapContainer.BaseControlPlaceComparison);
                ControlsOnContainer.ForEach(m_groupPanel.Controls.Add);
            }

            // The chosen panel is the group's only directly added child here.
            Controls.Add(m_groupPanel);
        }

        /// <inheritdoc />
        public override void AddBaseControl(WebBaseControl baseControl)
        {
            ControlsOnContainer.Add(baseControl);
            baseControl.ParentContainer = this;
        }

        protected override void Render(HtmlTextWriter a_writer)
        {
            var errorStyle = StylesHelper.GetStyleFor(StylesHelper.DefaultClasses.CONTAINER_CORECT_FIELD);

            // Only data-bound children that are not formula controls count;
            // ComputedControlReadOnlyMode must have a value for each of them.
            if (ControlsOnContainer.OfType<DataBoundControl>().Where(control => !(control is IFormulaControl))
                .Any(control => control.ComputedControlReadOnlyMode.Value == ReadOnlyMode.READONLY))
            {
                CssClass += $" {errorStyle}";
            }
            else
            {
                // Removes the class only where a space precedes it, which matches the way it is
                // appended above.
                CssClass = CssClass.Replace($" {errorStyle}", "");
            }

            base.Render(a_writer);
        }

        public override void Dispose()
        {
            // The panel may be null when FillControlCollection never ran.
            m_groupPanel?.Dispose();

            base.Dispose();
        }
    }
}

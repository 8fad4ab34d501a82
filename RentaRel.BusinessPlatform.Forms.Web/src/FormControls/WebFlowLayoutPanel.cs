/*
 * Lays out child form controls as a flow container with the FLOW_LAYOUT default style. Children
 * are registered through AddBaseControl. FillControlCollection appends them, in registration
 * order, to the content control after the base content. CorrectStyles adds a "vertical" class when
 * the definition requests a vertical layout.
 */
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.Web.FormControls.Visitor;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(FlowLayoutContainerDefinition))]
    public class WebFlowLayoutPanel : WebBaseContainer
    {
        /// <inheritdoc />
        protected override StylesHelper.DefaultClasses DefaultStyleClass => StylesHelper.DefaultClasses.FLOW_LAYOUT;

        public FlowLayoutContainerDefinition Definition => (FlowLayoutContainerDefinition)base.Definition;

        public WebFlowLayoutPanel(FlowLayoutContainerDefinition flowLayoutContainerDefinition)
            : base(flowLayoutContainerDefinition)
        {
        }

        /// <inheritdoc />
        protected override void Accept(IControlVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <inheritdoc />
        public override void AddBaseControl(WebBaseControl baseControl)
        {
            // Adds the child and sets its back-reference to this container; the list order becomes
            // the render order.
            ControlsOnContainer.Add(baseControl);
            baseControl.ParentContainer = this;
        }

        /// <inheritdoc />
        protected override void FillControlCollection()
        {
            // The base content goes in first, and the registered children are appended after it.
            base.FillControlCollection();

            ControlsOnContainer.ForEach(control =>
            {
                ContentControl.Controls.Add(control);
            });
        }

        protected override void CorrectStyles()
        {
            base.CorrectStyles();

            // Applied after base.CorrectStyles so the base style pass cannot drop the extra class.
            if (Definition.IsVerticalLayout)
            {
                CssClass += " vertical";
            }
        }
    }
}

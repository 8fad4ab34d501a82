/*
 * Hosts an action data panel inside a Panel that renders no outer tag of its own, and acts as the
 * expression value context for that panel. Expression lookups are forwarded to the context
 * supplied in InitializeActionPanel. Until that call runs, or when it is given null, both lookups
 * return null. The display mode is fixed when the panel is constructed and is handed on to the
 * inner panel.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.Framework.Formula;
using VTS2.Base.Expression;

namespace RentaRel.BusinessPlatform.Forms.Web
{
    public class FormActionPanel : Panel, IExpressionValueContext
    {
        public ActionDataPanel ActionPanel { get; private set; }
        public ActionDataPanelDefinition Actions { get; set; }
        private readonly DisplayMode _mode;
        private IExpressionValueContext _expressionValueContext;

        public FormActionPanel(DisplayMode mode)
        {
            _mode = mode;
        }
        public void InitializeActionPanel(ActionDataPanelDefinition actions, FormulaConfiguration configuration, string parentName,string[] rights, IExpressionValueContext expressionValueContext)
        {
            _expressionValueContext = expressionValueContext;
            // The inner panel receives this instance rather than the supplied context, so its
            // expression requests go through the forwarding methods below. Its ID is "AP" followed
            // by parentName, so a parent named "Main" gives "APMain".
            ActionPanel = new ActionDataPanel(actions, _mode, rights, configuration, true, this)
            {
                ID = "AP" + parentName
            };
            Controls.Add(ActionPanel);
        }

        /// <summary>
        /// These empty overrides suppress the Panel's own wrapping element, so only the child
        /// controls' markup is written.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {

        }
        public override void RenderEndTag(HtmlTextWriter writer)
        {
            
        }

        /// <summary>
        /// RecordSpec and DynamicContext have no setter, initializer or constructor assignment, so
        /// both always stay null.
        /// </summary>
        public IRecordSpec RecordSpec { get; }
        public ExpressionGroupRunner FillValueExpressionData(ValueExpression a_ve)
        {
            return _expressionValueContext?.FillValueExpressionData(a_ve);
        }

        public ValueExpressionRunner FillExpressionGroupRunnerData(ValueExpression a_ve, ExpressionGroupRunner a_egr)
        {
            return _expressionValueContext?.FillExpressionGroupRunnerData(a_ve, a_egr);
        }

        public DynamicContext DynamicContext { get; }
    }
}

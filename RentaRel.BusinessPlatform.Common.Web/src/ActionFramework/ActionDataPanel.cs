namespace RentaRel.BusinessPlatform.Common.Web.ActionFramework
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    using Framework;


    using DynamicValues;

    using Navigation;

    using Utility;

    using RentaRel.archITekt.Core.Data;
    using RentaRel.BusinessPlatform.Common.ActionFramework;
    using RentaRel.BusinessPlatform.Common.DynamicValues;
    using RentaRel.Framework.Formula;

    using VTS2.Base.Expression;

    /// <summary>
    /// The action data panel.
    /// </summary>
    public class ActionDataPanel : System.Web.UI.WebControls.Panel, INamingContainer, IFormulaValueContext , IDynamicContextId, IExpressionValueContext
    {
        /// <summary>
        /// The m_definition.
        /// </summary>
        private readonly ActionDataPanelDefinition m_definition;

        /// <summary>
        /// The m_en mode.
        /// </summary>
        private readonly DisplayMode m_enuMode;

        /// <summary>
        /// The m_arr user roles.
        /// </summary>
        private readonly string[] m_arrUserRoles;

        /// <summary>
        /// The m_expression value context.
        /// </summary>
        private readonly IExpressionValueContext m_expressionValueContext;

        /// <summary>
        /// The m_position.
        /// </summary>
        public Positions m_position;

        /// <summary>
        /// The hf_last_post_back.
        /// </summary>
        public const string HF_LAST_POST_BACK = "HF_LAST_POST_BACK";

        /// <summary>
        /// Gets a value indicating whether is main.
        /// </summary>
        public bool IsMain { get; }

        /// <summary>
        /// Gets or sets a value indicating whether store last post back.
        /// </summary>
        public bool StoreLastPostBack { get; set; }

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        public FormulaConfiguration Configuration { get; }

        #region Properties

        /// <summary>
        /// Gets the buttons.
        /// </summary>
        public List<ActionDataButton> Buttons { get; } = new List<ActionDataButton>();

        /// <summary>
        /// Sets the mode.
        /// </summary>
        public DisplayMode Mode
        {
            set
            {
                // Changes only buttons already created in OnInit; buttons made later keep the mode
                // passed to the constructor.
                Buttons.ForEach(
                    delegate(ActionDataButton button)
                        {
                            button.Mode = value;
                        });
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionDataPanel"/> class.
        /// </summary>
        /// <param name="a_definition">
        /// The a_definition.
        /// </param>
        /// <param name="a_enuMode">
        /// The a_en mode.
        /// </param>
        /// <param name="a_arrUserRoles">
        /// The a_arr user roles.
        /// </param>
        public ActionDataPanel(ActionDataPanelDefinition a_definition, DisplayMode a_enuMode, string[] a_arrUserRoles, FormulaConfiguration a_formulaConfiguration, bool isMain, IExpressionValueContext a_expressionValueContext = null)
        {
            IsMain = isMain;
            this.Configuration = a_formulaConfiguration;
            m_expressionValueContext = a_expressionValueContext;
            // Position must be set before SetInternalCss, which reads it through PanelPosition.
            this.m_position = a_definition.PanelPosition;
            this.m_definition = a_definition;
            this.m_enuMode = a_enuMode;
            m_arrUserRoles = a_arrUserRoles;
            SetInternalCss();

            if (IsMain)
            {
                this.Attributes.Data("role", "action-panel");
            }
        }

        /// <summary>
        /// The button_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void button_Click(object sender, EventArgs e)
        {
            var adData = sender as ActionDataButton;
            if (adData != null)
            {
                this.OnActionClicked(adData);
            }
        }

        /// <summary>
        /// The set internal css.
        /// </summary>
        private void SetInternalCss()
        {
            // Resets the class, so a repeated call does not pile up position classes.
            this.CssClass = "ActionPanel";
            // Any other position leaves just "ActionPanel".
            switch (PanelPosition)
            {
                case Positions.Top:
                    {
                        this.CssClass += " above";
                        break;
                    }

                case Positions.Bottom:
                    {
                        this.CssClass += " below";
                        break;
                    }
                case Positions.Toolbar:
                    {
                        this.CssClass += " toolbar";
                        break;
                    }
            }
        }

        /// <summary>
        /// Sets pannel to specific postion - Top / Bottom
        /// </summary>
        /// <param name="newPosition"></param>
        public void SetPanelPostion(Positions newPosition)
        {
            this.m_position = newPosition;
            this.SetInternalCss();
        }

        #region Overrides of Control

        /// <summary>
        /// The on init.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Buttons are built in definition order with the panel's configuration, so they have
            // no formula value context of their own.
            foreach (var item in this.m_definition.Buttons.Select(btn => new ActionDataButton(btn,m_enuMode, m_arrUserRoles, this.Configuration)))
            {
                item.Click += this.button_Click;
                this.Buttons.Add(item);
                this.Controls.Add(item);
            }                 
        }

        /// <summary>
        /// The on action clicked.
        /// </summary>
        /// <param name="a_adData">
        /// The a_ad data.
        /// </param>
        private void OnActionClicked(ActionDataButton a_adData)
        {
            // With no subscriber, the last postback is not stored either.
            if (this.ActionClicked == null)
            {
                return;
            }

            if (StoreLastPostBack)
            {
                // Saves a script that repeats this button's postback in a hidden field for later
                // replay.
                var eventReference = ClientScriptProxy.Current.GetPostBackEventReference(a_adData, string.Empty);
                ClientScriptProxy.Current.RegisterHiddenField(this, HF_LAST_POST_BACK, eventReference);
            }

            // No need to actually call the handler here, it's done the ActionDataButton class already is the EventHandler
            var e = new ActionDataEventArgs
                    {
                        Data =
                            a_adData.Action
                    };

            if (a_adData.Definition != null)
            {
                e.Handler = a_adData.Definition.OnClick;
            }

            e.Button = a_adData;

            // The button, not the panel, is passed as sender.
            this.ActionClicked.Invoke(a_adData, e);
        }

        public void SetButtonsAccessibility()
        {
            this.Buttons.ForEach(delegate(ActionDataButton t)
                                 {
                                     t.SetAccessibility();
                                     // Accessibility runs before visitors, so visitors see the
                                     // Enabled and Visible values it set.
                                     t.ApplyVisitors();
                                 });
        }

        /// <summary>
        /// Occurs when action clicked.
        /// </summary>
        public event EventHandler<ActionDataEventArgs> ActionClicked;

        public string Identifier => Resources.Lang.CommonWeb.ActionPanel;

        /// <summary>
        /// The on pre render.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            foreach (var actionDataButton in Buttons)
            {
                // A little trick to enable hiding buttons depending on the list layout
                actionDataButton.Visible = !actionDataButton.Definition.HideOnActionList &&
                                           DynamicValue.GetValueOrDefault(actionDataButton.Definition.IsVisible, this, true);
            }
        }

        /// <summary>
        /// The render.
        /// </summary>
        /// <param name="writer">
        /// The writer.
        /// </param>
        protected override void Render(HtmlTextWriter writer)
        {
            // A form field names which main panel a partial request wants rendered alone.
            string aspControlClientId = Page.Request.Form["AspControlClientID"];
            // Non-main panels, and every request without the field, render as usual.
            if (!IsMain || aspControlClientId == null)
            {
                PrivateRender(writer, RenderContentOnly);
                return;
            }
            // A main panel that is not the requested one renders nothing.
            if (aspControlClientId == this.ClientID)
            {
                // Clears the response and ends it after the panel contents, so the reply holds
                // only this panel's markup; Response.End aborts the rest of the page.
                HttpContext.Current.Response.Clear();
                JsArgumentsHelper.CleanScriptsOfForeginControls(this);
                PrivateRender(writer, true);
                HttpContext.Current.Response.Flush();
                HttpContext.Current.Response.End();
            }
        }

        #endregion

        /// <summary>
        /// Gets a value indicating whether render content only.
        /// </summary>
        public bool RenderContentOnly { get; set; }

        /// <summary>
        /// Gets the panel position.
        /// </summary>
        public Positions PanelPosition
        {
            get
            {
                return this.m_position;
            }
        }

        /// <summary>
        /// Gets the dynamic context.
        /// </summary>
        public DynamicContext DynamicContext
        {
            get
            {
                return new BusinessPlatform.Common.Web.ExecutionContext.WebExecutionContext
                       {
                           CurrentPage = Page
                       };
            }
        }

        public string RenderControlWithoutTagsToString()
        {
            StringBuilder s = new StringBuilder();
            using (StringWriter stringWriter = new StringWriter(s))
            {
                using (HtmlTextWriter writer = new HtmlTextWriter(stringWriter))
                {
                    this.PrivateRender(writer, true);
                }
            }
            return s.ToString();
        }

        /// <summary>
        /// The private render.
        /// </summary>
        /// <param name="writer">
        /// The writer.
        /// </param>
        /// <param name="contentOnly">
        /// The content only.
        /// </param>
        private void PrivateRender(HtmlTextWriter writer, bool contentOnly)
        {
            if (contentOnly)
            {
                // Content-only rendering skips the panel's own div tag and attributes.
                foreach (Control control in Controls)
                {
                    control.RenderControl(writer);
                }
            }
            else
            {
                base.Render(writer);
            }
        }
        public IRecordSpec RecordSpec { get; }

        public ExpressionGroupRunner FillValueExpressionData(ValueExpression a_ve)
        {
            return m_expressionValueContext?.FillValueExpressionData(a_ve);
        }

        public ValueExpressionRunner FillExpressionGroupRunnerData(ValueExpression a_ve, ExpressionGroupRunner a_egr)
        {
            return m_expressionValueContext?.FillExpressionGroupRunnerData(a_ve, a_egr);
        }
    }

    /// <summary>
    /// The action data event args.
    /// </summary>
    public class ActionDataEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the element id.
        /// </summary>
        private object a_elementId;

        /// <summary>
        /// Gets or sets the element id.
        /// </summary>
        public object ElementId
        {
            get
            {
                return this.a_elementId;
            }

            set
            {
                this.a_elementId = value;
            }
        }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        public ActionData Data { get; set; }

        /// <summary>
        /// Gets or sets the handler.
        /// </summary>
        public DynamicHandler Handler { get; set; }

        /// <summary>
        /// Gets or sets the calling control.
        /// </summary>
        public Control CallingControl { get; set; }

        /// <summary>
        /// Gets or sets the button.
        /// </summary>
        public ActionDataButton Button { get; set; }
    }
}

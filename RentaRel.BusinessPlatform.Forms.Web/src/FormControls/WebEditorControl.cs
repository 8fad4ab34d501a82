/*
 * Hosts a rich-text editor as a data-bound form field. The constructor copies settings from the
 * EditorDefinition, and InitializeInnerControl styles the inner panel and subscribes to the page's
 * PreRenderComplete and the form's DataValidationCompleted. Each handler recomputes the read-only
 * mode from the ancestor chain and the form's display mode, then unsubscribes itself, so it runs
 * once per control instance. After validation, an editable control writes the editor's encoded
 * HTML back to its data source. Render applies the read-only flags and injects a script that sizes
 * the editable area.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.BusinessPlatform.Forms.Web.EventArguments;
using RentaRel.BusinessPlatform.Forms.Web.Interfaces;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using RentaRel.BusinessPlatform.Forms.Web.Validation;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(EditorDefinition))]
    public class WebEditorControl : DataBoundControl<KendoEditorControl>, INamingContainer, IEditorControl, IStyleProvider
    {
        /// <summary>
        /// Height in pixels, applied twice: as an inline style on the editor in
        /// InitializeInnerControl and by the script emitted in Render.
        /// </summary>
        public int ControlHeight { get; set; }

        public bool Resizable { get; set; }

        /// <inheritdoc />
        public override string ValidClientId => InnerCtl.Panel.ClientID;

        /// <inheritdoc />
        protected internal override object FieldCurrentValue => InnerCtl.TextEditor.InnerHtml;

        /// <summary>Dodatkowe walidacje kontrolki</summary>
        public List<AdditionalFieldValidator> AddValidations { get; set; }

        public WebEditorControl()
            : this(new EditorDefinition())
        {
        }

        public WebEditorControl(EditorDefinition a_mceDefinition)
            : base(a_mceDefinition)
        {
            // Copies the definition's settings into properties; InitializeInnerControl, Render and
            // GetCtlTreeRecord read them from here rather than from the definition.
            TabOrder = a_mceDefinition.TabOrder;
            ControlHeight = a_mceDefinition.ControlHeight;
            Resizable = a_mceDefinition.Resizable;
            IsReadOnly = a_mceDefinition.IsReadOnly;
            AddValidations = a_mceDefinition.AddValidations;
        }

        /// <inheritdoc />
        protected override void Render(HtmlTextWriter writer)
        {
            // Must run before base.Render so the ReadOnly flag and the disabled attribute are part
            // of the emitted markup.
            AddScriptsAndSetControlReadOnlyMode();

            // The literal is added to the child controls before base.Render, so it is written out
            // with them; for example, ControlHeight 300 yields css('height', '300px') on the
            // matched elements.
            Controls.Add(new LiteralControl(string.Format("<script>$('#{0} .k-editable-area,.k-editor-content').css('height', '{1}px');</script>", ClientID, ControlHeight)));
            base.Render(writer);
        }

        /// <inheritdoc />
        protected override void SetControlVisibility()
        {
            FormControlUtility.SetControlVisibility(ControlHidingMode, this, InnerCtl.Panel);
        }

        /// <summary>
        /// Wyświetla podaną wartość z DataSource
        /// </summary>
        /// <param name="a_oValue">wartość do zaprezentowania na kontrolce</param>
        protected override void DisplayValue(object a_oValue)
        {
            // wstrzykiwanie zawartości do kontrolki
            if (a_oValue != null)
            {
                // A null value leaves whatever HTML the editor already holds; it does not clear
                // it.
                InnerCtl.TextEditor.InnerHtml = a_oValue.ToString();
            }
        }

        /// <inheritdoc />
        protected override void SetControlsReadOnly()
        {
            // Only changes the mode value; the editor is actually disabled later in Render through
            // AddScriptsAndSetControlReadOnlyMode.
            IsReadOnly = new ConstantValue<ReadOnlyMode>(ReadOnlyMode.READONLY);
        }

        /// <inheritdoc />
        protected override void InitializeInnerControl()
        {
            InnerCtl.Panel.CssClass = "editor-panel";
            InnerCtl.TextEditor.Style[HtmlTextWriterStyle.Height] = $"{ControlHeight}px";
            InnerCtl.Resizable = Resizable;

            // Both handlers detach themselves after their first run.
            Page.PreRenderComplete += ComputeReadOnlyMode;
            Form.DataValidationCompleted += DataValidationCompleted;
        }

        /// <summary>
        /// Sprawdza poprawnosc wartosci w kontrolce
        /// </summary>
        /// <param name="a_controlValidationCtx">Kontekst walidacji kontrolki</param>
        /// <returns>true gdy wartosc jest poprawna</returns>
        protected internal override bool ValidateControl(ControlValidationCtx a_controlValidationCtx)
        {
            bool result = base.ValidateControl(a_controlValidationCtx);
            // The required-field error is raised only when IsObligatory is set, evaluates to true,
            // and the raw HTML is empty; markup such as an empty paragraph counts as content.
            if (!DynamicValue.IsNullOrEmptyOrDefault(IsObligatory) && IsObligatory.GetValue(this) && string.IsNullOrEmpty(InnerCtl.TextEditor.InnerHtml))
            {
                string validationErrpMessage = DynamicValue.GetValueOrDefault(IsObligatoryValidationMessage, this);
                if (string.IsNullOrWhiteSpace(validationErrpMessage))
                {
                    // Falls back to the generic message when no custom one is configured or it is
                    // blank.
                    validationErrpMessage = Localization.FieldValue0CanNotBeEmpty;
                }

                a_controlValidationCtx.LValidationErrors.Add(new RentaRel.BusinessPlatform.Forms.Web.Validation.ControlError(this, validationErrpMessage, true));
                result = false;
            }

            // Because of the short-circuit, TryValidateControl (the additional validations) runs
            // only when the required-field check passed. The lambda reports whether the editor
            // content is empty.
            return result && this.TryValidateControl(a_controlValidationCtx, () =>
            {
                return string.IsNullOrEmpty(InnerCtl.TextEditor.InnerHtml);
            });
        }

        /// <summary>
        /// Page-event entry point; runs the computation once and then unsubscribes.
        /// </summary>
        private void ComputeReadOnlyMode(object a_sender, EventArgs a_e)
        {
            ComputeReadOnlyMode();

            Page.PreRenderComplete -= ComputeReadOnlyMode;
        }

        private void ComputeReadOnlyMode()
        {
            Control parent = Parent;
            // Only a READ_WRITE control can be switched, and only to READONLY; a read-only control
            // is never made editable here.
            if (DynamicValue.GetValueOrDefault(IsReadOnly, this) == ReadOnlyMode.READ_WRITE)
            {
                // Climbs past non-WebBaseControl parents and past WebBaseControls that are
                // READ_WRITE, stopping at the first WebBaseControl with any other mode, or at null
                // above the root.
                while (parent != null && (!(parent is WebBaseControl) || DynamicValue.GetValueOrDefault((parent as WebBaseControl).IsReadOnly, (WebBaseControl)parent) == ReadOnlyMode.READ_WRITE))
                {
                    parent = parent.Parent;
                }

                // For example, an ancestor container evaluated as READONLY, or a form in READ_ONLY
                // display mode even with no such ancestor, makes this control READONLY. An
                // ancestor with any other mode leaves it unchanged.
                if ((parent != null && DynamicValue.GetValueOrDefault((parent as WebBaseControl).IsReadOnly, (WebBaseControl)parent) == ReadOnlyMode.READONLY) || Form.DisplayMode == DisplayMode.READ_ONLY)
                {
                    IsReadOnly = new ConstantValue<ReadOnlyMode>(ReadOnlyMode.READONLY);
                }
            }
        }

        private void AddScriptsAndSetControlReadOnlyMode()
        {
            // Only READONLY disables the editor; every other mode leaves it editable.
            if (DynamicValue.GetValueOrDefault(IsReadOnly, this) != ReadOnlyMode.READONLY)
            {
                return;
            }

            InnerCtl.ReadOnly = true;
            InnerCtl.TextEditor.Attributes.Add("disabled", "disabled");
        }

        /// <summary>
        /// Recomputes the mode first so that a control turned read-only by its ancestors or by the
        /// form does not write its content back.
        /// </summary>
        private void DataValidationCompleted(object a_sender, DataValidatedEventArgs a_e)
        {
            ComputeReadOnlyMode();

            if (DynamicValue.GetValueOrDefault(IsReadOnly, this) == ReadOnlyMode.READONLY)
            {
                Form.DataValidationCompleted -= DataValidationCompleted;
                return;
            }

            // Stores the editor's EncodedHtml, not InnerHtml, as the field value.
            DataAccess.SetValue(this, DataSource, InnerCtl.TextEditor.EncodedHtml, ParentContainer);

            Form.DataValidationCompleted -= DataValidationCompleted;
        }

        #region IStyleProvider Members

        /// <inheritdoc />
        public void SetStyle(string a_style)
        {
            Utils.SetCssClass(InnerCtl.Panel, a_style);
        }

        /// <inheritdoc />
        public void SetStateDependentStyle(ControlState a_state)
        {
            // Appends to the existing classes, so the "editor-panel" class set at initialization
            // remains; states not listed add nothing.
            switch (a_state)
            {
                case ControlState.READONLY:
                    InnerCtl.Panel.CssClass += " editor-panel-disabled";
                    break;
                case ControlState.INCORRECT:
                    InnerCtl.Panel.CssClass += " k-invalid";
                    break;
                case ControlState.READONLY_ICONRRECT:
                    InnerCtl.Panel.CssClass += " k-invalid editor-panel-disabled";
                    break;
            }
        }

        #endregion

        #region IEditorControl Members

        public int TabOrder { get; set; }
        #endregion

        /// <summary>
        /// Generuje drzewko kontrolek
        /// </summary>
        /// <param name="a_referencedPaths">lista referencji do data row</param>
        /// <returns>rekord danych drzewka kontrolek</returns>
        protected override VTS2.Base.Data.DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            var resultRecord = base.GetCtlTreeRecord(a_referencedPaths);

            // Adds the three editor settings to the tree record; the values are supplied through
            // delegates.
            FillCtlTree(resultRecord, a_referencedPaths, new Dictionary<string, Func<object>>
            {
                { nameof(ControlHeight), () => ControlHeight },
                { nameof(Resizable), () => Resizable },
                { nameof(TabOrder), () => TabOrder }
            });

            return resultRecord;
        }
    }
}

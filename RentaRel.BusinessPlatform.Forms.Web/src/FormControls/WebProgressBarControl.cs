/*
 * Binds a field value to a Kendo progress bar wrapper. The constructor resolves the CLR target
 * type from the definition's type name, and FieldCurrentValue converts the bar's value to that
 * type. In OnPreRender, every option is evaluated again from the definition's dynamic values
 * before the base pre-render runs. GetCtlTreeRecord exposes the same settings as lazily evaluated
 * entries.
 */
using RentaRel.BusinessPlatform.Common.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using VTS2.Base.Data;
using System;
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof (ProgressBarControlDefinition))]
    public class WebProgressBarControl : DataBoundControl<KendoProgressBarControl>
    {
        Type _destinationType;
        IProgressBarControlDefinition _definition;
        
        public override string ValidClientId
        {
            get { return InnerCtl.ClientID; }
        }

        protected internal override object FieldCurrentValue
        {
            get
            {
                // A null value stays null; otherwise the value is converted, e.g. a value of 42
                // with DestinationType "Int32" becomes an Int32.
                if (InnerCtl.Options.Value != null)
                    return Convert.ChangeType(InnerCtl.Options.Value, _destinationType);

                return null;
            }
        }

        public WebProgressBarControl(ProgressBarControlDefinition definition) : base(definition)
        {
            _definition = definition;            
            // The name is prefixed with "System.", so "Decimal" resolves to System.Decimal;
            // Type.GetType returns null for a name it cannot resolve.
            _destinationType = Type.GetType("System."+_definition.DestinationType);
        }

        /// <summary>
        /// Needs no setup here, because all options are applied in OnPreRender.
        /// </summary>
        protected override void InitializeInnerControl()
        {
        }

        protected override void DisplayValue(object value)
        {
            InnerCtl.Options.Value = value;
        }

        protected override void SetControlVisibility() {
            FormControlUtility.SetControlVisibility(this.ControlHidingMode, this, this);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Options are evaluated on each pre-render, so they follow the current data; unset
            // numbers default to 0, flags to false, and orientation to the enum default.
            InnerCtl.Options.ChunkCount = DynamicValue.GetValueOrDefault(_definition.ChunkCount, this, 0);
            InnerCtl.Options.Max = DynamicValue.GetValueOrDefault(_definition.Max, this, 0m);
            InnerCtl.Options.Min = DynamicValue.GetValueOrDefault(_definition.Min, this, 0m);
            InnerCtl.Options.Orientation = DynamicValue.GetValueOrDefault(_definition.Orientation, this, default(KendoControlOrientation));
            InnerCtl.Options.Reverse = DynamicValue.GetValueOrDefault(_definition.Reverse, this, false);
            InnerCtl.Options.ShowStatus = DynamicValue.GetValueOrDefault(_definition.ShowStatus, this, false);
            // Type is copied as it stands, because the definition holds it as a plain value rather
            // than a dynamic value.
            InnerCtl.Options.Type = _definition.Type;
            InnerCtl.Options.Title = DynamicValue.GetValueOrDefault(_definition.Title, this);
            // Title has no explicit fallback; Color is converted to a string, and a missing value
            // stays null.
            InnerCtl.Options.Color = DynamicValue.GetValueOrDefault(_definition.Color, this)?.ToString();
            base.OnPreRender(e);
        }

        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths) {
            DataRecord record = base.GetCtlTreeRecord(a_referencedPaths);
            
            // Each entry is a delegate, so values are computed only when FillCtlTree asks for
            // them; unset dynamic values yield null, while Type and DestinationType always yield a
            // value.
            FillCtlTree(record, a_referencedPaths, new Dictionary<string, Func<object>> {
                {nameof(_definition.ChunkCount), () => _definition.ChunkCount?.GetValue(this)},
                {nameof(_definition.Min), () => _definition.Min?.GetValue(this)},
                {nameof(_definition.Max), () => _definition.Max?.GetValue(this)},
                {nameof(_definition.Orientation), () => _definition.Orientation.IsNullOrEmpty() ? null : _definition.Orientation.GetValue(this).ToString()},
                {nameof(_definition.Reverse), () => _definition.Reverse?.GetValue(this)},
                {nameof(_definition.ShowStatus), () => _definition.ShowStatus?.GetValue(this)},
                {nameof(_definition.Type), () => _definition.Type.ToString()},
                {nameof(_definition.DestinationType), () => _definition.DestinationType},
                {nameof(_definition.Title), () => _definition.Title?.GetValue(this)},
            });

            return record;
        }
    }
}

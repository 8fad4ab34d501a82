/*
 * A Guid-valued Kendo drop-down owned by a DictionaryComboBoxControl. It copies the parent's
 * invalid-item message when it is built and again before rendering. Guid.Empty serves as the empty
 * value, and subclasses fill the list through BindData.
 */
using System;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.Framework.Dictionaries;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls
{
	public abstract class DropDownControl : KendoTypedDropDownControl<Guid>
	{
		public DictionaryComboBoxControl ParentControl { get; }

		protected DropDownControl(DictionaryComboBoxControl parentControl)
		{
			ParentControl = parentControl;
			this.InvalidItemMessage = parentControl.InvalidItemMessage;
		}

		protected override void OnPreRender(EventArgs e)
		{
			// This copy is repeated here so that a message changed on the parent after
			// construction still reaches the rendered output.
			this.InvalidItemMessage = ParentControl.InvalidItemMessage;
			base.OnPreRender(e);
		}

		protected virtual void AddCustomAttributes(ListItem listItem, string itemValue, string itemText)
		{
			listItem.Attributes.Add("title", itemText);
		}

		protected override Guid EmptyValue { get; } = Guid.Empty;

		protected override bool TryParse(string value, out Guid output) => Guid.TryParse(value, out output);

		protected override Guid ConvertValue(string valueAsString)
		{
			// Text that is not a Guid, such as "abc", becomes Guid.Empty, so IsEmpty reports it as
			// empty instead of failing the conversion.
			if (!TryParse(valueAsString, out Guid convertedValue))
				return Guid.Empty;
			return convertedValue;
		}

		protected override bool IsEmpty(Guid value) => value == EmptyValue;

		public abstract void BindData(IDictionaryStructure structure, Guid collectionId, System.Collections.IEnumerator enumerator, Guid selectedView);
	}


}

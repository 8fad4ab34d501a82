/*
 * Drop-down that fills its options from dictionary objects in list mode, passing the parent combo
 * box's display settings to the data access. Each object becomes an option whose title is its
 * text. An option stays enabled only when the parent's selectable object type is All or equals the
 * object's type.
 */
using System;
using System.Collections;
using RentaRel.Framework.Dictionaries;
using RentaRel.Framework.Dictionaries.Enums;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
    public class ListDropDownControl : DropDownControl
    {
        public ListDropDownControl(DictionaryComboBoxControl parentControl) : base(parentControl)
        {
        }

        private bool ShouldItemBeDisabled(DictionaryControlObjectType dcotObjectType)
        {
            // Example: a selectable type of All enables every item; any other type enables only
            // items of exactly that type.
            return !(ParentControl.DictComboBoxSelectableObjectType == DictionaryControlObjectType.All ||
                     ParentControl.DictComboBoxSelectableObjectType == dcotObjectType);
        }

        public override void BindData(IDictionaryStructure structure, Guid collectionId, IEnumerator enumerator,
            Guid selectedView)
        {
            var dictionaryControlData = new DictionaryControlDataAccess(structure.Id, collectionId);
            // In read-only mode the current selection is passed along; otherwise null is passed.
            var dictionaryObjects = dictionaryControlData.GetDictionaryObjectsForListMode(selectedView,
                ParentControl.DictCollectionDisplayMode,
                ParentControl.DictComboBoxDisplayedObjectType, ParentControl.DicObjectDisplayParam,
                ParentControl.DisplayAttributes,
                ParentControl.SortType,
                ReadOnly ? SelectedValue : (Guid?) null);

            // A null result leaves the existing items as they are.
            if (dictionaryObjects == null)
                return;

            foreach (var entry in dictionaryObjects)
            {
                var option = entry.Key;
                var dcotObjectType = entry.Value;
                // The key supplies the display text, and the value, turned into a string, becomes
                // the option value.
                var item = AddOption(option.Key, option.Value.ToString());
                item.Title = item.Text;
                item.Enabled = !ShouldItemBeDisabled(dcotObjectType);
            }
        }
    }
}

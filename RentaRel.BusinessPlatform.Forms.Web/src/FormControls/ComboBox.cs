/*
 * Binds a dictionary collection, named by the control's data source, to an inner drop-down and
 * saves the chosen element's GUID. FillControlCollection loads the list once, and OnPreRender
 * reloads it around the currently selected element. Both paths go through FillListItems, which
 * reads the items from a dictionary view when SelectedView is set, and otherwise reads a flat or
 * category-collapsed list depending on CollapsedCategories. FillList turns those items into the
 * inner control's values. Save blocks empty or category selections before base.Save runs. The
 * style methods map control states to CSS classes on the inner control.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls;
using RentaRel.BusinessPlatform.DataModule.Model.MetaMetaData;
using RentaRel.BusinessPlatform.DictionaryProvider;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.DictionaryProvider;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using VTS2.Base.Data;
using VTS2.Base.ExceptionHandling;

#endregion

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    /// <summary>
    /// Kontrolka typu comboBox.
    /// </summary>
    [ControlDefinition(typeof (ComboBoxDefinition))]
    public class ComboBox : DictionaryControl<DictionaryComboBoxControl>, IComboBoxDefinition,
        IDictionaryControlDefinition, IDataBoundControl, IBaseControl, ICustomEventHandlerControl, IValidableControl,
        ITabIndex
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="a_boFieldComboBox"></param>
        public ComboBox(ComboBoxDefinition a_boFieldComboBox) : base(a_boFieldComboBox)
        {
            // CollapsedCategories decides how the list is built (flat or grouped by category) and
            // whether a category may be saved as a value.
            CollapsedCategories = a_boFieldComboBox.CollapsedCategories;
            CustomEvents = a_boFieldComboBox.CustomEvents;
            TabOrder = a_boFieldComboBox.TabOrder;
        }

        protected override void SetControlVisibility()
        {
            // Hiding is applied to both this control and InnerCtl according to ControlHidingMode.
            FormControlUtility.SetControlVisibility(ControlHidingMode, this, InnerCtl);
        }

        protected override void OnPreRender(EventArgs a_e)
        {
            base.OnPreRender(a_e);
            // The tooltip is set only when the Description dynamic value is non-empty, so an
            // earlier tooltip stays otherwise.
            if (!DynamicValue.IsNullOrEmpty<string>(Description))
                InnerCtl.ToolTip = DynamicValue.GetValueOrDefault<string>(Description, this);
            // Reloads the list around the selected element, which may switch to that element's
            // category. Both the stored value and the posted SelectedValue are handled; a non-GUID
            // SelectedValue throws.
            if (InnerCtl.ValueSelected.Value != Guid.Empty)
                FillListItems(InnerCtl.ValueSelected.Value, false);
            // Both branches can run in one request, filling the list twice. The posted value is
            // handled last, so its list and selection are what gets rendered.
            if (!string.IsNullOrEmpty(InnerCtl.SelectedValue) && new Guid(InnerCtl.SelectedValue) != Guid.Empty)
                FillListItems(new Guid(InnerCtl.SelectedValue), false);
        }


        /// <summary>
        /// Wywoływna jest przed zamienieniem dostawcy na wewnętrzną siatke kontrolki. Służy do inicjalizacji (konfiguracji) wewnętrznej siatki kontrolki.
        /// </summary>
        protected override void InitializeInnerControl()
        {
        }

        protected override void FillControlCollection()
        {
            base.FillControlCollection();
            // This initial fill has no selected element, so no category lookup happens here.
            FillListItems();
            InnerCtl.Width = new Unit(100, UnitType.Percentage);
            CssClass = "CSS_DD";
        }

        /// <summary>
        /// An element that is not a category is replaced by its parent category's id and the method
        /// recurses. The recursion passes that category id to SelectValue, after which the
        /// original element is selected.
        /// </summary>
        protected override void FillListItems(Guid a_elementId, bool a_bNotSavedElement)
        {
            // An empty id means there is nothing to select, so the plain fill is used.
            if (a_elementId == Guid.Empty)
            {
                FillListItems();
                return;
            }

            // Without a data structure or a data source, the method returns early and the current
            // items stay as they are.
            if (DataAccess?.DataStructure == null)
                return;

            string dataSource = PrepareDictionaryDataSource();
            if (string.IsNullOrEmpty(dataSource))
                return;

            List<KeyValuePair<String, Guid>> lstObjects;
            Guid selectedViewId = DynamicValue.GetValueOrDefault<Guid>(SelectedView, this);
            Guid dicStructure;
            String collectionName;
            // Splits the data source into the dictionary structure id and the collection name that
            // every cache call below needs.
            GetDicDataSource(dataSource, out dicStructure, out collectionName);

            // A selected view takes precedence, so the category lookup is skipped and the element
            // is selected straight from the view's list.
            if (selectedViewId != Guid.Empty)
            {
                lstObjects = Form.DictionaryViewCache.GetDictionaryElementsFromView(dicStructure,
                    collectionName, selectedViewId, DicDisplayType, DisplayAttributes);
            }
            else
            {
                // Example: element E under category C. This call finds C and recurses. In the
                // recursion, C passes this check, the list is loaded and C is selected. Back here,
                // E is then selected. If the lookup returns Guid.Empty, the recursion falls back
                // to the plain FillListItems.
                if (!Form.DictionaryViewCache.CheckIfCategory(dicStructure, collectionName, a_elementId))
                {
                    Guid categoryId = Form.DictionaryViewCache.GetCategoryIdByElId(dicStructure, collectionName,
                        a_elementId);
                    FillListItems(categoryId, false);
                    InnerCtl.SelectValue(a_elementId);
                    return;
                }

                // With collapsed categories and no view, a null list makes FillList leave the
                // items unchanged.
                lstObjects = CollapsedCategories
                    ? null
                    : Form.DictionaryViewCache.GetFlatDictionaryElements(dicStructure, collectionName,
                        DicDisplayType, DisplayAttributes);
            }

            // Runs for both the view branch and the category branch.
            FillList(dicStructure, lstObjects, collectionName);

            if (a_elementId != Guid.Empty)
                InnerCtl.SelectValue(a_elementId);
        }

        /// <summary>
        /// Wypełnia listę
        /// </summary>
        protected void FillListItems()
        {
            if (DataAccess?.DataStructure == null)
                return;
            string dataSource = PrepareDictionaryDataSource();
            if (string.IsNullOrEmpty(dataSource))
                return;
            List<KeyValuePair<String, Guid>> lstObjects;
            Guid dicStructure;
            String collectionName;
            GetDicDataSource(dataSource, out dicStructure, out collectionName);
            Guid selectedViewId = DynamicValue.GetValueOrDefault<Guid>(SelectedView, this);
            // Without a view, collapsed categories use the overridden GetDictionaryElements, which
            // passes the collapse flag to the cache; otherwise the flat list is used.
            if (selectedViewId == Guid.Empty)
            {
                if (CollapsedCategories)
                    lstObjects = GetDictionaryElements(dicStructure, collectionName, DicDisplayType, DisplayAttributes);
                else
                    lstObjects = Form.DictionaryViewCache.GetFlatDictionaryElements(dicStructure, collectionName,
                        DicDisplayType, DisplayAttributes);
            }
            else
            {
                lstObjects = Form.DictionaryViewCache.GetDictionaryElementsFromView(dicStructure, collectionName,
                    selectedViewId, DicDisplayType, DisplayAttributes);
            }

            // The list source can come back null from the cache call; FillList then leaves the
            // items unchanged.
            FillList(dicStructure, lstObjects, collectionName);
        }

        protected internal override void Save()
        {
            

                // The data source is read again at save time because the control may be saved
                // without a prior fill.
                string dataSource = PrepareDictionaryDataSource();
                // A current value that is not a Guid counts as empty.
                Guid elementId = FieldCurrentValue as Guid? ?? Guid.Empty;
                Guid dicStructure;
                String collectionName;
                GetDicDataSource(dataSource, out dicStructure, out collectionName);

                // Without a collection name there is no dictionary to validate against, so nothing
                // is saved.
                if (String.IsNullOrEmpty(collectionName))
                    return;

                // Skips saving an empty selection unless the empty "additional" entry is enabled.
                if (
                    !(DynamicValue.GetValueOrDefault<bool>(AdditionalLackData, this) || elementId != Guid.Empty))
                    return;

                // When categories are collapsed, a category itself is not a savable value.
                if (CollapsedCategories && Form.DictionaryViewCache.CheckIfCategory(dicStructure, collectionName, elementId))
                    return;

                // Reached only when there is a collection, the selection is non-empty or empty
                // entries are allowed, and the value is not a collapsed category.
                base.Save();
            
        }

        public void SetStyle(String a_style)
        {
            // Replaces the inner control's CSS class instead of appending to it.
            Utils.SetCssClass(InnerCtl, a_style);
        }

        public void SetStateDependentStyle(ControlState a_state)
        {
            // READONLY_ICONRRECT sets the disabled class and then appends the invalid class.
            // States with no case here leave the classes untouched.
            switch (a_state)
            {
                case ControlState.READONLY_ICONRRECT:
                    Utils.SetCssClass(InnerCtl, "k-state-disabled");
                    Utils.AppendCssClass(InnerCtl, "k-invalid");
                    break;
                case ControlState.INCORRECT:
                    Utils.SetCssClass(InnerCtl, "k-invalid");
                    break;
                case ControlState.READONLY:
                    Utils.SetCssClass(InnerCtl, "k-state-disabled");
                    break;
                default:
                    break;
            }
        }

        protected override List<KeyValuePair<string, Guid>> GetDictionaryElements(Guid a_gVersion,
            string a_strDataSource, DictionaryDisplayType a_enDicDisplayType, string a_strDisplayAttributes)
        {
            // Uses the control's own display settings and CollapsedCategories, ignoring the
            // matching parameters passed in.
            return Form.DictionaryViewCache.GetDictionaryElements(a_gVersion, a_strDataSource, CollapsedCategories,
                DicDisplayType, DisplayAttributes);
        }

        protected void FillList(Guid a_gVersion, List<KeyValuePair<String, Guid>> a_lstObjects, string a_dataSource)
        {
            // A new list is built on each fill, so the inner control's items are replaced as a
            // whole, never merged.
            List<KeyValuePair<string, Guid>> dictionary = new List<KeyValuePair<string, Guid>>();
            // A null list returns before anything is assigned, so the previous items stay in
            // place.
            if (a_lstObjects == null)
                return;
            // The optional empty entry is HTML-encoded and goes first, keyed by Guid.Empty.
            if (DynamicValue.GetValueOrDefault<bool>(AdditionalLackData, this))
                dictionary.Add(new KeyValuePair<string, Guid>(
                    Page.Server.HtmlEncode(DynamicValue.GetValueOrDefault<string>(AdditionalText, this,
                        String.Empty)), Guid.Empty));

            Guid dicStructureId;
            Guid dicCollectionId;
            // Gets the structure id, which the localization helper uses as its key together with
            // each element's GUID.
            Form.DictionaryViewCache.GetDictStructureAndCollectionId(a_gVersion, a_dataSource, out dicStructureId, out dicCollectionId);
            
            // With TryLocalizeValues set, each display text goes through the localization helper,
            // and the original key is passed along with it. The GUID value is always kept
            // unchanged.
            a_lstObjects.ForEach(a_pair => dictionary.Add(new KeyValuePair<string, Guid>(
                                    TryLocalizeValues ? DictionaryLacalizationHelper.TryLocalizeDictinonaryItem(dicStructureId, a_pair.Value, a_pair.Key) : a_pair.Key,
                                    a_pair.Value)));
            // The optional empty entry precedes the dictionary items because it was added first.
            InnerCtl.Values = dictionary;
        }

        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            DataRecord result = base.GetCtlTreeRecord(a_referencedPaths);
            // Adds CollapsedCategories and TabOrder to the base record as getters, passing
            // a_referencedPaths through so FillCtlTree can use it.
            FillCtlTree(result, a_referencedPaths, new Dictionary<string, Func<Object>>()
                {
                    {"CollapsedCategories", () => CollapsedCategories},
                    {"TabOrder", () => TabOrder},

                });
            return result;
        }

        /// <summary>
        /// Określa czy kategorie są zwijane
        /// </summary>
        public bool CollapsedCategories { get; set; }

        /// <summary>
        /// Taken from the definition in the constructor and exposed through the control tree
        /// record.
        /// </summary>
        public int TabOrder { get; set; }
    }
}

/*
 * Fills a Kendo drop-down tree with dictionary objects. BindData reads the objects of a
 * collection, drops structure entries and adds each remaining object as an option. It then
 * descends recursively into child collections while the parent control is in tree display mode.
 * The gathered items are serialized to JSON and wrapped in a HierarchicalDataSource expression,
 * which is passed as the dataSource argument to the kendoArchDropDownTree initializer. Every
 * node's expanded state follows the parent control's CollapsedCollections flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RentaRel.Framework.Dictionaries;
using RentaRel.Framework.Dictionaries.Enums;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
    public class TreeDropDownControl : DropDownControl
    {
        protected override string InitializationJavaScriptFunction => "kendoArchDropDownTree";

        /// <summary>
        /// The dictionary is rebuilt on each read, so the dataSource reflects Items at the moment
        /// the arguments are taken. dataTextField and dataValueField name the text and id fields of
        /// each serialized item.
        /// </summary>
        protected override Dictionary<string, object> ControlArguments => new Dictionary<string, object>
        {
            {"dataSource", ToJson(this.Items)},
            {"dataTextField", "text"},
            {"dataValueField", "id"}
        };

        public TreeDropDownControl(DictionaryComboBoxControl parentControl) : base(parentControl)
        {
        }

        public override void BindData(IDictionaryStructure structure, System.Guid collectionId, IEnumerator enumerator, System.Guid selectedView)
        {
            // The data access is built with the collection id as passed in, before that id may be
            // replaced by the selected view below.
            var dictionaryDataAccess = new DictionaryControlDataAccess(structure.Id, collectionId);
            // An empty selectedView keeps the given collection, and any other Guid makes the view
            // the collection whose objects are listed.
            collectionId = selectedView == System.Guid.Empty ? collectionId : selectedView;

            // Structure entries are filtered out only at this top level. Nested levels in
            // GetTrvItemsForExpandedCollections add every object returned.
            var collectionObjects = dictionaryDataAccess.GetCollectionObjectsForTreeMode(collectionId, this.ParentControl.DicObjectDisplayParam, ParentControl.DisplayAttributes, ParentControl.SelectedValue, this.ParentControl.SortType)
                .Where(x => x.Value != DictionaryControlObjectType.Structure);

            foreach (var collectionObject in collectionObjects)
            {
                var dictionaryData = collectionObject.Key;
                var objectType = collectionObject.Value;
                // The object's Guid value, as text, becomes the option's second argument, and the
                // same Guid is later used to look up its children.
                var trvItem = this.AddOption(dictionaryData.Key, dictionaryData.Value.ToString());
                trvItem.Expanded = !ParentControl.CollapsedCollections;

                if (TreeViewItemHasChildren(dictionaryDataAccess, objectType, dictionaryData.Value))
                {
                    this.GetTrvItemsForExpandedCollections(dictionaryDataAccess, dictionaryData.Value, trvItem);
                }
            }
        }
        private static JRaw ToJson(IReadOnlyCollection<KendoDropDownListItem> items)
        {
            // DefaultValueHandling.Include keeps properties that hold default values, such as a
            // false flag, in the JSON. Wrapping the items under children gives the root object the
            // nesting a hierarchical source reads.
            var dataScource = SerializeToJson(new {children = items}, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Include });
            // JRaw keeps the expression unquoted when the arguments are serialized, so the page
            // receives a constructor call rather than a string.
            return new JRaw($"new kendo.data.HierarchicalDataSource({dataScource})");
        }

        /// <summary>
        /// Children are looked up only in Tree display mode and never for Record objects. The data
        /// query is evaluated last, so it is skipped when either earlier test fails.
        /// </summary>
        private bool TreeViewItemHasChildren(DictionaryControlDataAccess dictionaryDataAccess, DictionaryControlObjectType objectType, System.Guid objectId)
        {
            return ParentControl.DictCollectionDisplayMode == DictionaryCollectionDisplayMode.Tree &&
                   objectType != DictionaryControlObjectType.Record &&
                   dictionaryDataAccess.GetCollectionHasChildren(objectId);
        }

        /// <summary>
        /// Recurses once for each nested collection that has children, attaching that level's
        /// options under parentItem instead of the control root.
        /// </summary>
        private void GetTrvItemsForExpandedCollections(DictionaryControlDataAccess dictionaryDataAccess, System.Guid collectionId, KendoDropDownListItem parentItem)
        {
            var collectionObjects = dictionaryDataAccess.GetCollectionObjectsForTreeMode(collectionId, this.ParentControl.DicObjectDisplayParam, ParentControl.DisplayAttributes, ParentControl.SelectedValue, this.ParentControl.SortType);

            foreach (var collectionObject in collectionObjects)
            {
                var dictionaryData = collectionObject.Key;
                var objectType = collectionObject.Value;
                var trvItem = parentItem.AddOption(dictionaryData.Key, dictionaryData.Value.ToString());
                trvItem.Expanded = !ParentControl.CollapsedCollections;

                if (TreeViewItemHasChildren(dictionaryDataAccess, objectType, dictionaryData.Value))
                {
                    this.GetTrvItemsForExpandedCollections(dictionaryDataAccess, dictionaryData.Value, trvItem);
                }
            }
        }
    }
}

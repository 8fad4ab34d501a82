namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources {
    using System;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class PolishResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PolishResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources.PolishResources", typeof(PolishResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Activate {
            get {
                return ResourceManager.GetString("Activate", resourceCulture);
            }
        }
        
        internal static string ActivateUnitSuccess {
            get {
                return ResourceManager.GetString("ActivateUnitSuccess", resourceCulture);
            }
        }
        
        internal static string Active {
            get {
                return ResourceManager.GetString("Active", resourceCulture);
            }
        }
        
        internal static string ActiveShort {
            get {
                return ResourceManager.GetString("ActiveShort", resourceCulture);
            }
        }
        
        internal static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }

        internal static string AddHierarchyUnit {
            get {
                return ResourceManager.GetString("AddHierarchyUnit", resourceCulture);
            }
        }
        
        internal static string AddParentItem {
            get {
                return ResourceManager.GetString("AddParentItem", resourceCulture);
            }
        }
        
        internal static string AddPerson {
            get {
                return ResourceManager.GetString("AddPerson", resourceCulture);
            }
        }
        
        internal static string AddRelationError {
            get {
                return ResourceManager.GetString("AddRelationError", resourceCulture);
            }
        }
        
        internal static string AddRelationSuccess {
            get {
                return ResourceManager.GetString("AddRelationSuccess", resourceCulture);
            }
        }
        
        internal static string AddWorkers {
            get {
                return ResourceManager.GetString("AddWorkers", resourceCulture);
            }
        }
        
        internal static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        
        internal static string AssignWorkers {
            get {
                return ResourceManager.GetString("AssignWorkers", resourceCulture);
            }
        }
        
        internal static string Attributes {
            get {
                return ResourceManager.GetString("Attributes", resourceCulture);
            }
        }
        
        internal static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        internal static string BuildingNumber {
            get {
                return ResourceManager.GetString("BuildingNumber", resourceCulture);
            }
        }
        
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        internal static string ChangeName {
            get {
                return ResourceManager.GetString("ChangeName", resourceCulture);
            }
        }
        
        internal static string ChildUnitChoice {
            get {
                return ResourceManager.GetString("ChildUnitChoice", resourceCulture);
            }
        }
        
        internal static string Choose {
            get {
                return ResourceManager.GetString("Choose", resourceCulture);
            }
        }
        
        internal static string ChooseItemSuperior {
            get {
                return ResourceManager.GetString("ChooseItemSuperior", resourceCulture);
            }
        }
        
        internal static string City {
            get {
                return ResourceManager.GetString("City", resourceCulture);
            }
        }
        
        internal static string CommonHierarchies {
            get {
                return ResourceManager.GetString("CommonHierarchies", resourceCulture);
            }
        }
        
        internal static string Confirm {
            get {
                return ResourceManager.GetString("Confirm", resourceCulture);
            }
        }
        
        internal static string Deactivate {
            get {
                return ResourceManager.GetString("Deactivate", resourceCulture);
            }
        }
        
        internal static string DeactivateUnitSuccess {
            get {
                return ResourceManager.GetString("DeactivateUnitSuccess", resourceCulture);
            }
        }
        
        internal static string DefineTree {
            get {
                return ResourceManager.GetString("DefineTree", resourceCulture);
            }
        }
        
        internal static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        internal static string DeleteHierarchyConfirm {
            get {
                return ResourceManager.GetString("DeleteHierarchyConfirm", resourceCulture);
            }
        }
        
        internal static string DeleteHierarchyError {
            get {
                return ResourceManager.GetString("DeleteHierarchyError", resourceCulture);
            }
        }
        
        internal static string DeleteHierarchySuccess {
            get {
                return ResourceManager.GetString("DeleteHierarchySuccess", resourceCulture);
            }
        }
        
        internal static string DeleteMergedError {
            get {
                return ResourceManager.GetString("DeleteMergedError", resourceCulture);
            }
        }
        
        internal static string DeletePublishError {
            get {
                return ResourceManager.GetString("DeletePublishError", resourceCulture);
            }
        }
        
        internal static string DeleteRelation {
            get {
                return ResourceManager.GetString("DeleteRelation", resourceCulture);
            }
        }
        
        internal static string DeleteRelationConfirm {
            get {
                return ResourceManager.GetString("DeleteRelationConfirm", resourceCulture);
            }
        }
        
        internal static string DeleteRelationError {
            get {
                return ResourceManager.GetString("DeleteRelationError", resourceCulture);
            }
        }
        
        internal static string DeleteRelationSuccess {
            get {
                return ResourceManager.GetString("DeleteRelationSuccess", resourceCulture);
            }
        }
        
        internal static string DeleteUnit {
            get {
                return ResourceManager.GetString("DeleteUnit", resourceCulture);
            }
        }
        
        internal static string DeleteUnitConfirm {
            get {
                return ResourceManager.GetString("DeleteUnitConfirm", resourceCulture);
            }
        }
        
        internal static string DeleteUnitTypeConfirm {
            get {
                return ResourceManager.GetString("DeleteUnitTypeConfirm", resourceCulture);
            }
        }
        
        internal static string DeleteUnitTypeError {
            get {
                return ResourceManager.GetString("DeleteUnitTypeError", resourceCulture);
            }
        }
        
        internal static string DeleteUnitTypePublishedError {
            get {
                return ResourceManager.GetString("DeleteUnitTypePublishedError", resourceCulture);
            }
        }
        
        internal static string DeleteUnitTypeSuccess {
            get {
                return ResourceManager.GetString("DeleteUnitTypeSuccess", resourceCulture);
            }
        }
        
        internal static string DeleteUserWorkplaceRelation {
            get {
                return ResourceManager.GetString("DeleteUserWorkplaceRelation", resourceCulture);
            }
        }
        
        internal static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        internal static string DescriptionMax {
            get {
                return ResourceManager.GetString("DescriptionMax", resourceCulture);
            }
        }
        
        internal static string DuplicateHierarchyError {
            get {
                return ResourceManager.GetString("DuplicateHierarchyError", resourceCulture);
            }
        }
        
        internal static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        internal static string EditedUnit {
            get {
                return ResourceManager.GetString("EditedUnit", resourceCulture);
            }
        }
        
        internal static string Empty {
            get {
                return ResourceManager.GetString("Empty", resourceCulture);
            }
        }
        
        internal static string EmptyField {
            get {
                return ResourceManager.GetString("EmptyField", resourceCulture);
            }
        }
        
        internal static string ErrorDuringParsingUnitData {
            get {
                return ResourceManager.GetString("ErrorDuringParsingUnitData", resourceCulture);
            }
        }
        
        internal static string ErrorDuringSelectingUnitName {
            get {
                return ResourceManager.GetString("ErrorDuringSelectingUnitName", resourceCulture);
            }
        }
        
        internal static string ErrorOccured {
            get {
                return ResourceManager.GetString("ErrorOccured", resourceCulture);
            }
        }
        
        internal static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        internal static string FirstName {
            get {
                return ResourceManager.GetString("FirstName", resourceCulture);
            }
        }
        
        internal static string FoundSubhierarchyForHierarchy {
            get {
                return ResourceManager.GetString("FoundSubhierarchyForHierarchy", resourceCulture);
            }
        }
        
        internal static string FoundUnitsForMarkHierarchy {
            get {
                return ResourceManager.GetString("FoundUnitsForMarkHierarchy", resourceCulture);
            }
        }
        
        internal static string HierarchyActive {
            get {
                return ResourceManager.GetString("HierarchyActive", resourceCulture);
            }
        }
        
        internal static string HierarchyAddRelation {
            get {
                return ResourceManager.GetString("HierarchyAddRelation", resourceCulture);
            }
        }
        
        internal static string HierarchyDetailsNavigator {
            get {
                return ResourceManager.GetString("HierarchyDetailsNavigator", resourceCulture);
            }
        }
        
        internal static string HierarchyEditForbidden {
            get {
                return ResourceManager.GetString("HierarchyEditForbidden", resourceCulture);
            }
        }
        
        internal static string HierarchyErrorEvent {
            get {
                return ResourceManager.GetString("HierarchyErrorEvent", resourceCulture);
            }
        }
        
        internal static string HierarchyImportExport {
            get {
                return ResourceManager.GetString("HierarchyImportExport", resourceCulture);
            }
        }
        
        internal static string HierarchyName {
            get {
                return ResourceManager.GetString("HierarchyName", resourceCulture);
            }
        }
        
        internal static string HierarchyPersonListNavigator {
            get {
                return ResourceManager.GetString("HierarchyPersonListNavigator", resourceCulture);
            }
        }
        
        internal static string HierarchyPublic {
            get {
                return ResourceManager.GetString("HierarchyPublic", resourceCulture);
            }
        }
        
        internal static string HierarchyPublishConfirm {
            get {
                return ResourceManager.GetString("HierarchyPublishConfirm", resourceCulture);
            }
        }
        
        internal static string HierarchyUnitListNavigator {
            get {
                return ResourceManager.GetString("HierarchyUnitListNavigator", resourceCulture);
            }
        }
        
        internal static string History {
            get {
                return ResourceManager.GetString("History", resourceCulture);
            }
        }
        
        internal static string Identifier {
            get {
                return ResourceManager.GetString("Identifier", resourceCulture);
            }
        }
        
        internal static string Import {
            get {
                return ResourceManager.GetString("Import", resourceCulture);
            }
        }
        
        internal static string Info {
            get {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }
        
        internal static string JednostkaPracy {
            get {
                return ResourceManager.GetString("JednostkaPracy", resourceCulture);
            }
        }
        
        internal static string LastName {
            get {
                return ResourceManager.GetString("LastName", resourceCulture);
            }
        }
        
        internal static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        
        internal static string MasterUnitIsNotPublished {
            get {
                return ResourceManager.GetString("MasterUnitIsNotPublished", resourceCulture);
            }
        }
        
        internal static string MergeUnit {
            get {
                return ResourceManager.GetString("MergeUnit", resourceCulture);
            }
        }
        
        internal static string MergeUnitConfirm {
            get {
                return ResourceManager.GetString("MergeUnitConfirm", resourceCulture);
            }
        }
        
        internal static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        internal static string NewHierarchy {
            get {
                return ResourceManager.GetString("NewHierarchy", resourceCulture);
            }
        }
        
        internal static string NewType {
            get {
                return ResourceManager.GetString("NewType", resourceCulture);
            }
        }
        
        internal static string NewUnit {
            get {
                return ResourceManager.GetString("NewUnit", resourceCulture);
            }
        }

        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        internal static string NotSingleRowSelected {
            get {
                return ResourceManager.GetString("NotSingleRowSelected", resourceCulture);
            }
        }
        
        internal static string ParentItemChoice {
            get {
                return ResourceManager.GetString("ParentItemChoice", resourceCulture);
            }
        }
        
        internal static string ParentUnitChoice {
            get {
                return ResourceManager.GetString("ParentUnitChoice", resourceCulture);
            }
        }
        
        internal static string PersonHierarchyExportSuccessful {
            get {
                return ResourceManager.GetString("PersonHierarchyExportSuccessful", resourceCulture);
            }
        }
        
        internal static string PersonHierarchyImportSuccessful {
            get {
                return ResourceManager.GetString("PersonHierarchyImportSuccessful", resourceCulture);
            }
        }
        
        internal static string PersonSearch {
            get {
                return ResourceManager.GetString("PersonSearch", resourceCulture);
            }
        }
        
        internal static string PersonTree {
            get {
                return ResourceManager.GetString("PersonTree", resourceCulture);
            }
        }
        
        internal static string ProvideImportFilePathForPersonalHierarchies {
            get {
                return ResourceManager.GetString("ProvideImportFilePathForPersonalHierarchies", resourceCulture);
            }
        }
        
        internal static string ProvideImportFilePathForUnitHierarchies {
            get {
                return ResourceManager.GetString("ProvideImportFilePathForUnitHierarchies", resourceCulture);
            }
        }
        
        internal static string Przypisz {
            get {
                return ResourceManager.GetString("Przypisz", resourceCulture);
            }
        }
        
        internal static string Publish {
            get {
                return ResourceManager.GetString("Publish", resourceCulture);
            }
        }
        
        internal static string Published {
            get {
                return ResourceManager.GetString("Published", resourceCulture);
            }
        }
        
        internal static string PublishedShort {
            get {
                return ResourceManager.GetString("PublishedShort", resourceCulture);
            }
        }
        
        internal static string PublishInvisibleWarning {
            get {
                return ResourceManager.GetString("PublishInvisibleWarning", resourceCulture);
            }
        }
        
        internal static string PublishUnitConfirm {
            get {
                return ResourceManager.GetString("PublishUnitConfirm", resourceCulture);
            }
        }
        
        internal static string RowNotSelected {
            get {
                return ResourceManager.GetString("RowNotSelected", resourceCulture);
            }
        }
        
        internal static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        internal static string SaveChanges {
            get {
                return ResourceManager.GetString("SaveChanges", resourceCulture);
            }
        }
        
        internal static string SaveCompleted {
            get {
                return ResourceManager.GetString("SaveCompleted", resourceCulture);
            }
        }
        
        internal static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        internal static string SearchById {
            get {
                return ResourceManager.GetString("SearchById", resourceCulture);
            }
        }
        
        internal static string SearchByUserName {
            get {
                return ResourceManager.GetString("SearchByUserName", resourceCulture);
            }
        }
        
        internal static string SearchError {
            get {
                return ResourceManager.GetString("SearchError", resourceCulture);
            }
        }
        
        internal static string SearchParametersError {
            get {
                return ResourceManager.GetString("SearchParametersError", resourceCulture);
            }
        }
        
        internal static string SearchPersonError {
            get {
                return ResourceManager.GetString("SearchPersonError", resourceCulture);
            }
        }
        
        internal static string SearchPersonHierarchyError {
            get {
                return ResourceManager.GetString("SearchPersonHierarchyError", resourceCulture);
            }
        }
        
        internal static string SearchUnitError {
            get {
                return ResourceManager.GetString("SearchUnitError", resourceCulture);
            }
        }
        
        internal static string SearchUnitHierarchyError {
            get {
                return ResourceManager.GetString("SearchUnitHierarchyError", resourceCulture);
            }
        }
        
        internal static string SearchUnitsMergedToThisUnit {
            get {
                return ResourceManager.GetString("SearchUnitsMergedToThisUnit", resourceCulture);
            }
        }
        
        internal static string SecondIdentifier {
            get {
                return ResourceManager.GetString("SecondIdentifier", resourceCulture);
            }
        }
        
        internal static string SelectUnit {
            get {
                return ResourceManager.GetString("SelectUnit", resourceCulture);
            }
        }
        
        internal static string SelectUnitToMerge {
            get {
                return ResourceManager.GetString("SelectUnitToMerge", resourceCulture);
            }
        }
        
        internal static string Show {
            get {
                return ResourceManager.GetString("Show", resourceCulture);
            }
        }
        
        internal static string ShowMergedUnits {
            get {
                return ResourceManager.GetString("ShowMergedUnits", resourceCulture);
            }
        }
        
        internal static string SlaveUnitIsNotPublished {
            get {
                return ResourceManager.GetString("SlaveUnitIsNotPublished", resourceCulture);
            }
        }
        
        internal static string Street {
            get {
                return ResourceManager.GetString("Street", resourceCulture);
            }
        }
        
        internal static string SubHierarchyUnitListNavigator {
            get {
                return ResourceManager.GetString("SubHierarchyUnitListNavigator", resourceCulture);
            }
        }
        
        internal static string SuccessAddSubhierarchy {
            get {
                return ResourceManager.GetString("SuccessAddSubhierarchy", resourceCulture);
            }
        }
        
        internal static string Superior {
            get {
                return ResourceManager.GetString("Superior", resourceCulture);
            }
        }

        internal static string Symbol {
            get {
                return ResourceManager.GetString("Symbol", resourceCulture);
            }
        }
        
        internal static string Tooltip {
            get {
                return ResourceManager.GetString("Tooltip", resourceCulture);
            }
        }
        
        internal static string TooltipDisplayedUnits {
            get {
                return ResourceManager.GetString("TooltipDisplayedUnits", resourceCulture);
            }
        }
        
        internal static string TreeControlSelectedPathWrongArgument {
            get {
                return ResourceManager.GetString("TreeControlSelectedPathWrongArgument", resourceCulture);
            }
        }
        
        internal static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        internal static string UnitBasicData {
            get {
                return ResourceManager.GetString("UnitBasicData", resourceCulture);
            }
        }
        
        internal static string UnitDetailsNavigator {
            get {
                return ResourceManager.GetString("UnitDetailsNavigator", resourceCulture);
            }
        }
        
        internal static string UnitHierarchyExportSuccessful {
            get {
                return ResourceManager.GetString("UnitHierarchyExportSuccessful", resourceCulture);
            }
        }
        
        internal static string UnitHierarchyImportSuccessful {
            get {
                return ResourceManager.GetString("UnitHierarchyImportSuccessful", resourceCulture);
            }
        }
        
        internal static string UnitMerge {
            get {
                return ResourceManager.GetString("UnitMerge", resourceCulture);
            }
        }
        
        internal static string UnitName {
            get {
                return ResourceManager.GetString("UnitName", resourceCulture);
            }
        }
        
        internal static string UnitNoSelected {
            get {
                return ResourceManager.GetString("UnitNoSelected", resourceCulture);
            }
        }
        
        internal static string Units {
            get {
                return ResourceManager.GetString("Units", resourceCulture);
            }
        }
        
        internal static string UnitsTree {
            get {
                return ResourceManager.GetString("UnitsTree", resourceCulture);
            }
        }
        
        internal static string UnitTypeDetailsNavigator {
            get {
                return ResourceManager.GetString("UnitTypeDetailsNavigator", resourceCulture);
            }
        }
        
        internal static string UnitTypeListNavigator {
            get {
                return ResourceManager.GetString("UnitTypeListNavigator", resourceCulture);
            }
        }
        
        internal static string UnitTypeName {
            get {
                return ResourceManager.GetString("UnitTypeName", resourceCulture);
            }
        }
        
        internal static string ValueExist {
            get {
                return ResourceManager.GetString("ValueExist", resourceCulture);
            }
        }
        
        internal static string WorkPlaces {
            get {
                return ResourceManager.GetString("WorkPlaces", resourceCulture);
            }
        }
        
        internal static string WorkPlaceSaved {
            get {
                return ResourceManager.GetString("WorkPlaceSaved", resourceCulture);
            }
        }
        
        internal static string WrongZipCode {
            get {
                return ResourceManager.GetString("WrongZipCode", resourceCulture);
            }
        }

        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        internal static string ZipCode {
            get {
                return ResourceManager.GetString("ZipCode", resourceCulture);
            }
        }
    }
}

/*
 * Holds the string constants used for navigation: page paths, handler routes and query-string key
 * names, kept in one place for the code that builds or reads navigation URLs.
 */
namespace RentaRel.BusinessPlatform.Web.Navigation
{
    /// <summary>
    /// Every member is const, so each value is compiled into the code that uses it, and a changed
    /// value reaches other assemblies only after they are rebuilt.
    /// </summary>
    public class NavigationPredefined
    {
        /// <summary>
        /// Page paths are relative to the application root.
        /// </summary>
        public const string PAGE_NAVIGATION = "/Pages/Documents.aspx";
        public const string PAGE_START_NEW_WORKFLOW = "/Pages/StartNewWorkflow.aspx";
        public const string PAGE_START_MICROWORKFLOW = "/Pages/StartMicroWorkflow.aspx";
        public const string PAGE_ERROR = "/Pages/ErrorPage.aspx";
        public const string PAGE_RIGHT_UNAVAILABLE = "/Pages/RightUnavailable.aspx";
        public const string PAGE_APP_MAINTANANCE = "/Pages/MaintenanceInfo.aspx";
        public const string PAGE_CHANGE_RELATION = "/Pages/RelationElement.aspx";
        public const string PAGE_REPORT = "/Pages/RenderReport.aspx";
        public const string PAGE_WELCOME = "/Pages/Welcome.aspx";
        /// <summary>
        /// The log-in and log-out pages have the same route as their handlers.
        /// </summary>
        public const string PAGE_LOGOUT = "/account/log-out";
        public const string PAGE_DICTIONARY = "/Pages/Dictionary.aspx";
        public const string PAGE_LOGIN = "/account/log-in";

        public const string HANDLER_LOGOUT = "/account/log-out";
        public const string HANDLER_LOGIN = "/account/log-in";
        /// <summary>
        /// HANDLER_PREVIEW is the only handler path that names an .ashx file. The log-in and
        /// log-out handlers are extensionless routes.
        /// </summary>
        public const string HANDLER_PREVIEW = "/PreviewHandler.ashx";


        public const string QS_LIST_ID = "ListId";
        public const string QS_LIST_WITH_PREVIEW_ID= "ListWithPreviewId";
        public const string QS_FORM_ID = "FormId";
        public const string QS_WORKFLOW_ID = "WorkflowId";
        public const string QS_MICROWORKFLOW_ID = "MicroWorkflowId";
        public const string QS_WORKFLOW_INSTANCE_ID = "WorkflowInstanceId";
        public const string QS_MENU_ID = "MenuId";
        /// <summary>
        /// The constant is named as an id, but its key is "ReportPath".
        /// </summary>
        public const string QS_REPORT_ID = "ReportPath";
        public const string QS_DICTIONARY_ID = "DictionaryId";
        public const string QS_ACTION_FILTER = "ActionFilter";
        /// <summary>
        /// The element and parent element keys are abbreviated to "ElId" and "ParentElId", so a URL
        /// must use exactly these forms, not the longer constant names.
        /// </summary>
        public const string QS_ELEMENT_ID = "ElId";
        public const string QS_PARENT_ELEMENT_ID = "ParentElId";
        public const string QS_RELATION_ELEMENT_KEY = "RelKey";
        public const string QS_RELATION_ELEMENT_STRUCT = "RelStruct";
        /// <summary>
        /// Goes with QS_LIST_WITH_PREVIEW_ID: the id chooses the list and this key carries its
        /// preview mode.
        /// </summary>
        public const string QS_LIST_WITH_PREVIEW_MODE = "ListWithPreviewMode";
        public const string QS_CALLBACK_KEY = "Callback";
        public const string QS_REDIRECT_TO = "RedirectTo";
        /// <summary>
        /// Query-string key names; changing one breaks links that were already generated.
        /// </summary>
        public const string QS_H = "h";
        /// <summary>
        /// "Mode" is a key of its own, separate from "SpMode", "PopupMode" and "LogoutMode", even
        /// though all four end in "Mode".
        /// </summary>
        public const string QS_MODE = "Mode";
        public const string QS_FORM_OPEN_TYPE = "OpenType";
        public const string QS_MANUALLY_CREATED_PARAMS = "MCParams";
        /// <summary>
        /// QS_SP_MODE and QS_SIMPLE_PAGE_MODE share the key "SpMode", so both read the same value.
        /// </summary>
        public const string QS_SP_MODE = "SpMode";
        public const string QS_POPUP_MODE = "PopupMode";
        public const string QS_ASYNC = "Async";
        public const string QS_PRECEDENT_ID = "PrecedentId";
        public const string QS_PRECEDENT_STRUCTURE = "PrecedentStructure";
        public const string QS_PRECEDENT_RELATION = "PrecedentRelation";
        public const string QS_SIMPLE_PAGE_MODE = "SpMode";
        public const string QS_FORM_PARAMETERS = "FormParameters";
        /// <summary>
        /// "fp" and "FormParameters" are two different keys.
        /// </summary>
        public const string QS_FORM_PARAMETERS_KEY = "fp";
        public const string QS_LOGOUT_MODE = "LogoutMode";
        public const string QS_CHANGE_PASSWORD_NEEDED = "ChangePassword";
        public const string QS_MULTIPLE_SELECTION = "MultipleSelection";
        public const string QS_SHOW_ACTION_PANEL = "ShowActionPanel";
    }
}

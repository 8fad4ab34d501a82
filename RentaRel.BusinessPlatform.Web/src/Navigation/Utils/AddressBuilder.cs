/*
 * Converts each navigation-data type to a site-relative URL and back again. Each GenerateLink
 * turns the data's non-default values into query parameters, either through BuildQueryString or by
 * string interpolation, and then passes the path to PrepareLink. PrepareLink adds the application
 * path prefix, appends the PopupKind marker and encrypts the result. Each TryParseFromQueryString
 * reads the current request's query string through PageHelper and rebuilds the data, usually
 * returning false when the key that identifies that link kind is missing. Every GenerateLink and
 * most parsers use HttpContext.Current, so they must run inside a request; Documents.aspx serves
 * list, form and workflow links, which are told apart by ListId, FormId or WorkflowInstanceId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Navigation;
using RentaRel.Framework;
using RentaRel.Framework.Composition.ServiceLocation;
using RentaRel.BusinessPlatform.Core;
using RentaRel.Framework.Mvc.Security;
using RentaRel.VersionServer;
using RentaRel.BusinessPlatform.Web.Workflow;
using System.Web.Mvc;

namespace RentaRel.BusinessPlatform.Web.Navigation.Utils
{
    // Each link is built by a new builder (the pop-up kind it is given stays with it).
    [ApplicationServiceExport]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<ChangeRelationNavigationData>))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<ErrorPageNavigationData>))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<FormNavigationData>))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<HelpNavigationData>))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<ListNavigationData>))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<ListWithPreviewHandlerNavigationData>))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<LoginHandlerNavigationData>))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<LoginNavigationData>))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<LogoutHandlerNavigationData>))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<LogoutNavigationData>))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<MainPageNavigationData>))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<MaintananceInfoNavigationData>))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<RedirectionNavigationData>))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<ReportNavigationData>))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<RightUnavailableNavigationData>))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<StartMicroWorkflowNavigationData>))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<StartNewWorkflowNavigationData>))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<WelcomeNavigationData>))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IAddressBuilder<WorkflowNavigationData>))]
    public class AddressBuilder : IAddressBuilder<ChangeRelationNavigationData>,
        IAddressBuilder<ErrorPageNavigationData>,
        IAddressBuilder<FormNavigationData>,
        IAddressBuilder<HelpNavigationData>,
        IAddressBuilder<ListNavigationData>,
        IAddressBuilder<ListWithPreviewHandlerNavigationData>,
        IAddressBuilder<LoginHandlerNavigationData>,
        IAddressBuilder<LoginNavigationData>,
        IAddressBuilder<LogoutHandlerNavigationData>,
        IAddressBuilder<LogoutNavigationData>,
        IAddressBuilder<MainPageNavigationData>,
        IAddressBuilder<MaintananceInfoNavigationData>,
        IAddressBuilder<RedirectionNavigationData>,
        IAddressBuilder<ReportNavigationData>,
        IAddressBuilder<RightUnavailableNavigationData>,
        IAddressBuilder<StartMicroWorkflowNavigationData>,
        IAddressBuilder<StartNewWorkflowNavigationData>,
        IAddressBuilder<WelcomeNavigationData>,
        IAddressBuilder<WorkflowNavigationData>
    {

        // Query-string key for the pop-up marker that PrepareLink appends; it is public so code
        // outside this class can read the same key.
        public const string PopupKindKey = "PK";

        // Builds a relation-element link from the list keys plus the relation key and structure,
        // then appends the stored callback and form parameters in that order.
        public string GenerateLink(ChangeRelationNavigationData a_navigationData)
        {
            var keys = new Dictionary<string, object>();
            // Null list and parent ids are left out, so TryParseFromQueryString later sees the key
            // as absent rather than reading an empty value.
            if (a_navigationData.ListId != null)
                keys["ListId"] = a_navigationData.ListId;

            if (a_navigationData.ParentId != null)
                keys["ParentElId"] = a_navigationData.ParentId;

            // A Guid.Empty key or structure is skipped, so the parser leaves the property at its
            // default.
            if (a_navigationData.RelationElementKey != Guid.Empty)
                keys["RelKey"] = a_navigationData.RelationElementKey;

            if (a_navigationData.RelationElementStructure != Guid.Empty)
                keys["RelStruct"] = a_navigationData.RelationElementStructure;

            // These two flags are always written, so the query part is never empty and always
            // starts with "?" before the callback and form-parameter text is appended.
            keys["ShowActionPanel"] = a_navigationData.ShowActionPanel;
            keys["MultipleSelection"] = a_navigationData.AllowMultipleSelection;

            // The callback and form-parameter strings are appended to the query string as they
            // are, without any separator added here.
            return PrepareLink("/Pages/RelationElement.aspx" + BuildQueryString(keys) + CallbackHelper.StoreCallback(a_navigationData) + FormParameters.Store(a_navigationData));
        }

        // Reuses the list parser, so a relation link is recognised only when ListId is present;
        // without ListId this returns false and the output is null.
        public bool TryParseFromQueryString(out ChangeRelationNavigationData a_navigationData)
        {
            a_navigationData = null;
            ListNavigationData listData;
            // The list fields are copied into a new ChangeRelationNavigationData, and the
            // relation-specific keys are then read on top of them.
            if (TryParseFromQueryString(out listData))
            {
                a_navigationData = new ChangeRelationNavigationData
                {
                    ListId = listData.ListId,
                    ParentId = listData.ParentId,
                    ListMode = listData.ListMode,
                    ShowActionPanel = listData.ShowActionPanel,
                };

                // The direct cast needs the current handler to be a Page; any other handler type
                // throws InvalidCastException here.
                var page = (Page) HttpContext.Current.CurrentHandler;
                if (PageHelper.IsQueryStringKeyPresent(page, "RelKey"))
                    a_navigationData.RelationElementKey = PageHelper.GetGuidFromQueryString("RelKey");

                if (PageHelper.IsQueryStringKeyPresent(page, "RelStruct"))
                    a_navigationData.RelationElementStructure = PageHelper.GetGuidFromQueryString("RelStruct");

                if (PageHelper.IsQueryStringKeyPresent(page, "MultipleSelection"))
                    a_navigationData.AllowMultipleSelection = PageHelper.GetBoolFromQueryString("MultipleSelection");

                Callback callback;
                // Callback is assigned only when a stored callback could be restored; otherwise it
                // keeps its initial value.
                if (CallbackHelper.RestoreCallback(out callback))
                {
                    a_navigationData.Callback = callback;
                }

                // The result of TryRestore is ignored, so a relation link still parses
                // successfully when no form parameters were stored.
                FormParameters.TryRestore(a_navigationData);

                return true;
            }

            return false;
        }

        // Matches "MenuId=" followed by a GUID in 8-4-4-4-12 hex form, in any letter case, and
        // captures the GUID in a group named MenuId. MenuId is a const, so the compiler inlines it
        // here, and declaring it on the next line does not matter.
        private static readonly Regex MenuIdRegex = new Regex($@"{MenuId}=(?<{MenuId}>[A-F0-9]{{8}}-[A-F0-9]{{4}}-[A-F0-9]{{4}}-[A-F0-9]{{4}}-[A-F0-9]{{12}})", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private const string MenuId = "MenuId";

        // Returns "" for an empty dictionary, otherwise "?k1=v1&k2=v2". For example, ListId and
        // ShowActionPanel=true give "?ListId=<id>&ShowActionPanel=True". Values are formatted with
        // ToString and are not URL-encoded here, so callers encode free text such as RedirectTo
        // and the hmac before adding it.
        private static string BuildQueryString(Dictionary<string, object> keys)
        {
            StringBuilder queryString = new StringBuilder();
            if (keys.Count > 0)
            {
                queryString.Append("?");
                // Each key is read back through the indexer, and every pair ends with "&", which
                // the step below removes from the last pair.
                foreach (string pair in from key in keys.Keys select $"{key}={keys[key]}&")
                {
                    queryString.Append(pair);
                }
                // strip last '&' symbol
                queryString.Remove(queryString.Length - 1, 1);
            }
            return queryString.ToString();
        }

        // Final step shared by every GenerateLink: it adds the application path prefix, appends
        // the pop-up marker, then encrypts.
        private string PrepareLink(string link)
        {
            // Removing the trailing slash makes a root application "/" become "", so links stay
            // unchanged; an application at "/app" gives "/app", and "/Pages/X.aspx" becomes
            // "/app/Pages/X.aspx".
            string pathBase = HttpContext.Current.Request.ApplicationPath.TrimEnd('/');
            // A link that already begins with the application path (compared case-insensitively in
            // the current culture) is not prefixed a second time; an empty path base always
            // matches, so the link is kept as it is.
            string result = (link.StartsWith(pathBase, StringComparison.CurrentCultureIgnoreCase) ? link : pathBase + link);

            // Uses "&" when the link already has a query string and "?" otherwise, then writes the
            // enum as its integer. A PopupKind value n on "/app/Pages/Welcome.aspx" gives
            // "/app/Pages/Welcome.aspx?PK=n".
            string popupKind = PopupKind == PopupKind.None
                ? ""
                : $"{(result.Contains("?") ? "&" : "?")}{PopupKindKey}={(int)PopupKind}";

            // The whole URL, including the pop-up marker, goes to UrlEncryptor.EncryptUrl, and its
            // result is what every GenerateLink returns.
            return UrlEncryptor.EncryptUrl(result + popupKind);
        }

        // Read only by PrepareLink, so it must be set before GenerateLink is called; the value
        // PopupKind.None adds no PK parameter.
        public PopupKind PopupKind { get; set; }

        // Null when the current handler is not a Page, for example an MVC controller;
        // GetDecodedRedirectToUrl checks for this instead of casting.
        public Page Page => HttpContext.Current.CurrentHandler as Page;

        public string GenerateLink(ErrorPageNavigationData a_navigationData)
        {
            return PrepareLink($"/Pages/ErrorPage.aspx");
        }

        // The error page takes no parameters, so parsing always succeeds with an empty object.
        public bool TryParseFromQueryString(out ErrorPageNavigationData a_navigationData)
        {
            a_navigationData = new ErrorPageNavigationData();

            return true;
        }

        // Builds a Documents.aspx form link. FormId comes first, so the query string already
        // exists, and every optional segment therefore starts with "&". Each segment is written
        // only when it differs from the default the parser assumes when the key is missing.
        public string GenerateLink(FormNavigationData a_navigationData)
        {
            string formMode = null;
            // Unspecified is the parser's fallback when Mode is missing, so it is not written.
            if (a_navigationData.FormMode != DisplayMode.Unspecified)
                formMode = $"&Mode={a_navigationData.FormMode}";

            string simplePageMode = null;
            if (a_navigationData.SimplePageMode)
                simplePageMode = $"&SpMode={a_navigationData.SimplePageMode}";

            string async = null;
            if (a_navigationData.Async)
                async = $"&Async={a_navigationData.Async}";

            string popupMode = null;
            if (a_navigationData.Popup)
                popupMode = $"&PopupMode={a_navigationData.Popup}";

            string precedantId = null;
            if (a_navigationData.PrecedentElementId != null)
                precedantId = $"&PrecedentId={a_navigationData.PrecedentElementId}";

            string precedantElementStructureVersion = null;
            if (a_navigationData.PrecedentElementStructureVersion != null)
                precedantElementStructureVersion = $"&PrecedentStructure={a_navigationData.PrecedentElementStructureVersion}";

            string precedantElementRelationPath = null;
            if (a_navigationData.PrecedentElementRelationPath != null)
                precedantElementRelationPath = $"&PrecedentRelation={a_navigationData.PrecedentElementRelationPath}";

            string formOpenType = null;
            // DocumentView is the parser's default for a missing OpenType, so only other open
            // types are written.
            if (a_navigationData.FormOpenType != FormOpenType.DocumentView)
                formOpenType = $"&OpenType={a_navigationData.FormOpenType}";

            // Boolean segments render as "True". For example, SimplePageMode alone with ElementId
            // 5 gives "?FormId=<id>&SpMode=True" followed by the form-parameter and OpenType text
            // and then "&ElId=5". ElId is always written, even when it is 0.
            return
               PrepareLink($"/Pages/Documents.aspx?FormId={a_navigationData.FormId.Id}{formMode}{simplePageMode}{async}{popupMode}" +
                           $"{precedantId}{precedantElementStructureVersion}{precedantElementRelationPath}" +
                           $"{FormParameters.Store(a_navigationData)}{formOpenType}&ElId={a_navigationData.ElementId}");
        }

        // Recognises a form link by FormId, then fills every missing key with the default
        // GenerateLink omits: ElId 0, Mode Unspecified, OpenType DocumentView, SpMode and Async
        // false.
        public bool TryParseFromQueryString(out FormNavigationData a_navigationData)
        {
            a_navigationData = null;

            var page = (Page) HttpContext.Current.CurrentHandler;

            // A URL that carries ListWithPreviewId is rejected even if it also has FormId, so that
            // kind of Documents.aspx link is not read as a plain form link.
            if (PageHelper.IsQueryStringKeyPresent(page, "ListWithPreviewId"))
                return false;

            if (PageHelper.IsQueryStringKeyPresent(page, "FormId"))
            {
                a_navigationData = new FormNavigationData();

                a_navigationData.FormId = PageHelper.GetVersionIdFromQueryString(page, "FormId");
                // An ElId of 0 stands for a missing element id, matching the value GenerateLink
                // writes when ElementId is 0.
                a_navigationData.ElementId = PageHelper.IsQueryStringKeyPresent(page, "ElId") ? PageHelper.GetIntFromQueryString(page, "ElId") : 0;
                a_navigationData.FormMode = PageHelper.IsQueryStringKeyPresent(page, "Mode") ? PageHelper.GetModeFromQueryString(page, "Mode") : DisplayMode.Unspecified;

                if (PageHelper.IsQueryStringKeyPresent(page, "PrecedentId"))
                    a_navigationData.PrecedentElementId = PageHelper.GetIntFromQueryString(page, "PrecedentId");

                if (PageHelper.IsQueryStringKeyPresent(page, "PrecedentStructure"))
                    a_navigationData.PrecedentElementStructureVersion = PageHelper.GetVersionIdFromQueryString(page, "PrecedentStructure");

                if (PageHelper.IsQueryStringKeyPresent(page, "PrecedentRelation"))
                    a_navigationData.PrecedentElementRelationPath = PageHelper.GetStringFromQueryString(page, "PrecedentRelation");

                // The && short-circuit leaves the flag false when the key is missing and reads the
                // value only when it is present.
                a_navigationData.SimplePageMode = PageHelper.IsQueryStringKeyPresent(page, "SpMode") && PageHelper.GetBoolFromQueryString("SpMode");
                a_navigationData.Async = PageHelper.IsQueryStringKeyPresent(page, "Async") && PageHelper.GetBoolFromQueryString("Async");

                // Popup is assigned only when PopupMode is present; otherwise it keeps the value
                // FormNavigationData gives it on construction.
                if (PageHelper.IsQueryStringKeyPresent(page, "PopupMode"))
                    a_navigationData.Popup = PageHelper.GetBoolFromQueryString("PopupMode");

                a_navigationData.FormOpenType = PageHelper.IsQueryStringKeyPresent(page, "OpenType") ? PageHelper.GetFormOpenTypeFromQueryString(page, "OpenType") : FormOpenType.DocumentView;

                FormParameters.TryRestore(a_navigationData);

                return true;
            }

            return false;
        }

        // Joins the base address, the topic id and ".htm" with no separator, so BaseAddress must
        // end with whatever separator the topic path needs.
        public string GenerateLink(HelpNavigationData a_navigationData)
        {
            return PrepareLink(a_navigationData.BaseAddress + a_navigationData.TopicId + ".htm");
        }

        // Help links can be generated but not parsed; calling this always throws
        // NotSupportedException.
        public bool TryParseFromQueryString(out HelpNavigationData a_navigationData)
        {
            throw new NotSupportedException();
        }

        // Builds a Documents.aspx list link, with the action filter passed through PageHelper
        // before it goes into the query.
        public string GenerateLink(ListNavigationData a_navigationData)
        {
            var keys = new Dictionary<string, object>();

            if (a_navigationData.ListId != null)
                keys["ListId"] = a_navigationData.ListId;

            if (a_navigationData.ParentId != null)
                keys["ParentElId"] = a_navigationData.ParentId;

            // Null and empty filters are both left out; a non-empty filter is prepared by
            // PageHelper, and the parser reverses this with ReadActionFilterFromQueryString.
            if (!string.IsNullOrEmpty(a_navigationData.ActionFilter))
                keys["ActionFilter"] = PageHelper.PrepareActionFilterForQueryString(a_navigationData.ActionFilter);

            // Always written, so the query string is never empty before the form parameters are
            // appended.
            keys["ShowActionPanel"] = a_navigationData.ShowActionPanel;

            return
               PrepareLink("/Pages/Documents.aspx" + BuildQueryString(keys) + FormParameters.Store(a_navigationData));
        }

        // Recognised only when ListId is present; ParentElId, ActionFilter and ShowActionPanel are
        // optional and keep their defaults when missing.
        public bool TryParseFromQueryString(out ListNavigationData a_navigationData)
        {
            a_navigationData = null;

            var page = (Page) HttpContext.Current.CurrentHandler;

            if (PageHelper.IsQueryStringKeyPresent(page, "ListId"))
            {
                a_navigationData = new ListNavigationData
                {
                    ListId = PageHelper.GetVersionIdFromQueryString(page, "ListId")
                };

                if (PageHelper.IsQueryStringKeyPresent(page, "ActionFilter"))
                    a_navigationData.ActionFilter = PageHelper.ReadActionFilterFromQueryString(PageHelper.GetStringFromQueryString(page, "ActionFilter"));

                if (PageHelper.IsQueryStringKeyPresent(page, "ParentElId"))
                    a_navigationData.ParentId = PageHelper.GetIntFromQueryString(page, "ParentElId");

                // ShowActionPanel is assigned only when present, so a missing key leaves the
                // object's default value in place.
                if (PageHelper.IsQueryStringKeyPresent(page, "ShowActionPanel"))
                    a_navigationData.ShowActionPanel = PageHelper.GetBoolFromQueryString("ShowActionPanel");

                FormParameters.TryRestore(a_navigationData);

                return true;
            }

            return false;
        }

        // Builds a /PreviewHandler.ashx link; Async is always included, while FormId and Mode are
        // added only when set.
        public string GenerateLink(ListWithPreviewHandlerNavigationData a_navigationData)
        {
            var keys = new Dictionary<string, object>();

            if (a_navigationData.FormId != null)
                keys["FormId"] = a_navigationData.FormId;

            if (a_navigationData.Mode != DisplayMode.Unspecified)
                keys["Mode"] = a_navigationData.Mode;

            keys["Async"] = a_navigationData.Async;

            return PrepareLink("/PreviewHandler.ashx" + BuildQueryString(keys));
        }

        // Uses the PageHelper overloads that take no Page, so this parser does not cast
        // CurrentHandler. It always returns true, with Mode defaulting to Unspecified and Async to
        // false.
        public bool TryParseFromQueryString(out ListWithPreviewHandlerNavigationData a_navigationData)
        {
            a_navigationData = new ListWithPreviewHandlerNavigationData();

            if (PageHelper.IsQueryStringKeyPresent("FormId"))
                a_navigationData.FormId = PageHelper.GetVersionIdFromQueryString("FormId");

            a_navigationData.Mode = PageHelper.IsQueryStringKeyPresent("Mode") ? PageHelper.GetModeFromQueryString("Mode") : DisplayMode.Unspecified;
            a_navigationData.Async = PageHelper.IsQueryStringKeyPresent("Async") && PageHelper.GetBoolFromQueryString("Async");

            return true;
        }

        // Produces the same /account/log-in URL as the LoginNavigationData overload for the same
        // values.
        public string GenerateLink(LoginHandlerNavigationData a_navigationData)
        {
            var keys = new Dictionary<string, object>();
            // RedirectTo and the hmac are URL-encoded here because BuildQueryString does not
            // encode; the parsers call UrlDecode on both.
            if (a_navigationData.RedirectTo != null)
                keys["RedirectTo"] = HttpContext.Current.Server.UrlEncode(a_navigationData.RedirectTo);

            if (!string.IsNullOrEmpty(a_navigationData.Hmac))
                keys["h"] = HttpContext.Current.Server.UrlEncode(a_navigationData.Hmac);

            // ChangePassword is written only when true, because the parser leaves it false when
            // the key is missing.
            if (a_navigationData.ChangePasswordNeeded)
                keys["ChangePassword"] = a_navigationData.ChangePasswordNeeded;

            return PrepareLink($"/account/log-in{BuildQueryString(keys)}");
        }

        // Always succeeds; each of the three keys is read only when present, and RedirectTo and
        // the hmac are URL-decoded.
        public bool TryParseFromQueryString(out LoginHandlerNavigationData a_navigationData)
        {
            a_navigationData = new LoginHandlerNavigationData();

            if (PageHelper.IsQueryStringKeyPresent("RedirectTo"))
                a_navigationData.RedirectTo = HttpContext.Current.Server.UrlDecode(PageHelper.GetStringFromQueryString("RedirectTo"));

            if (PageHelper.IsQueryStringKeyPresent("h"))
                a_navigationData.Hmac = HttpContext.Current.Server.UrlDecode(PageHelper.GetStringFromQueryString((Page) HttpContext.Current.CurrentHandler, "h"));

            if (PageHelper.IsQueryStringKeyPresent("ChangePassword"))
                a_navigationData.ChangePasswordNeeded = PageHelper.GetBoolFromQueryString("ChangePassword");

            return true;
        }

        // Same parameters and path as the LoginHandler overload: an encoded RedirectTo, an encoded
        // hmac under "h", and ChangePassword only when true.
        public string GenerateLink(LoginNavigationData a_navigationData)
        {
            var keys = new Dictionary<string, object>();
            if (a_navigationData.RedirectTo != null)
                keys["RedirectTo"] = HttpContext.Current.Server.UrlEncode(a_navigationData.RedirectTo);

            if (!string.IsNullOrEmpty(a_navigationData.Hmac))
                keys["h"] = HttpContext.Current.Server.UrlEncode(a_navigationData.Hmac);

            if (a_navigationData.ChangePasswordNeeded)
                keys["ChangePassword"] = a_navigationData.ChangePasswordNeeded;

            return PrepareLink($"/account/log-in{BuildQueryString(keys)}");
        }

        // Reads the same three keys as the LoginHandler parser, but always through the Page
        // overloads, so the current handler must be a Page; it always returns true.
        public bool TryParseFromQueryString(out LoginNavigationData a_navigationData)
        {
            a_navigationData = new LoginNavigationData();
            if (PageHelper.IsQueryStringKeyPresent((Page) HttpContext.Current.CurrentHandler, "RedirectTo"))
                a_navigationData.RedirectTo = HttpContext.Current.Server.UrlDecode(PageHelper.GetStringFromQueryString((Page) HttpContext.Current.CurrentHandler, "RedirectTo"));

            if (PageHelper.IsQueryStringKeyPresent((Page) HttpContext.Current.CurrentHandler, "h"))
                a_navigationData.Hmac = HttpContext.Current.Server.UrlDecode(PageHelper.GetStringFromQueryString((Page) HttpContext.Current.CurrentHandler, "h"));

            if (PageHelper.IsQueryStringKeyPresent((Page) HttpContext.Current.CurrentHandler, "ChangePassword"))
                a_navigationData.ChangePasswordNeeded = PageHelper.GetBoolFromQueryString("ChangePassword");

            return true;
        }

        // LogoutMode is always written, and interpolating the enum produces its member name.
        public string GenerateLink(LogoutHandlerNavigationData a_navigationData)
        {
            var keys = new Dictionary<string, object>();
            keys["LogoutMode"] = a_navigationData.Mode;

            return PrepareLink($"/account/log-out{BuildQueryString(keys)}");
        }

        public bool TryParseFromQueryString(out LogoutHandlerNavigationData a_navigationData)
        {
            var page = (Page) HttpContext.Current.CurrentHandler;
            a_navigationData = new LogoutHandlerNavigationData();

            // Enum.Parse accepts the member name GenerateLink writes; text that is neither a
            // member name nor a number throws ArgumentException.
            if (PageHelper.IsQueryStringKeyPresent(page, "LogoutMode"))
                a_navigationData.Mode = (LogoutMode) Enum.Parse(typeof(LogoutMode), PageHelper.GetStringFromQueryString("LogoutMode"));

            return true;
        }

        public string GenerateLink(LogoutNavigationData a_navigationData)
        {
            var keys = new Dictionary<string, object>();
            keys["LogoutMode"] = a_navigationData.Mode;

            return PrepareLink($"/account/log-out{BuildQueryString(keys)}");
        }

        public bool TryParseFromQueryString(out LogoutNavigationData a_navigationData)
        {
            a_navigationData = new LogoutNavigationData();
            if (PageHelper.IsQueryStringKeyPresent("LogoutMode"))
                a_navigationData.Mode = (LogoutMode) Enum.Parse(typeof(LogoutMode), PageHelper.GetStringFromQueryString("LogoutMode"));

            return true;
        }

        // Prefers a local RedirectTo from the current request over navigationData. Only when that
        // is null does it ask IBusinessPlatformMenu for the start page of navigationData.MenuId.
        public string GenerateLink(MainPageNavigationData navigationData)
        {
            // The null-coalescing operator passes an empty RedirectTo through unchanged, since
            // only null falls back to the menu start page.
            return PrepareLink(GetDecodedRedirectToUrl() ?? ObjectBuilder.GetInstance<IBusinessPlatformMenu>().GetStartPage(navigationData.MenuId));
        }

        // Always returns true. MenuId comes from the query string when present; otherwise it may
        // be taken from a MenuId inside RedirectTo.
        public bool TryParseFromQueryString(out MainPageNavigationData navigationData)
        {
            navigationData = new MainPageNavigationData();

            if (PageHelper.IsQueryStringKeyPresent(Page, MenuId))
            {
                navigationData.MenuId = PageHelper.GetVersionIdFromQueryString(Page, MenuId);
            }

            navigationData.RedirectTo = GetDecodedRedirectToUrl();

            // When MenuId is missing but RedirectTo contains "MenuId=" followed by a GUID, that
            // GUID becomes MenuId and RedirectTo is cleared. GenerateLink then links to that
            // menu's start page instead of the redirect.
            if (navigationData.MenuId == null && navigationData.RedirectTo != null)
            {
                Match menuIdMatch = MenuIdRegex.Match(navigationData.RedirectTo);
                if (menuIdMatch.Success)
                {
                    navigationData.MenuId = new VersionId(Guid.Parse(menuIdMatch.Groups[MenuId].Value));
                    navigationData.RedirectTo = null;
                }
            }

            return true;
        }

        // Returns the decoded RedirectTo only when it is empty or a local URL. Null is returned
        // when there is no Page handler or when the address is not local by UrlHelper.IsLocalUrl,
        // such as an absolute address to another host.
        private string GetDecodedRedirectToUrl()
        {
            if (Page == null)
            {
                return null;
            }
            string redirectTo = HttpContext.Current.Server.UrlDecode(PageHelper.GetStringFromQueryString(Page, "RedirectTo"));
            // Empty values skip the locality check and are returned as they are; a relative path
            // such as "/Pages/Welcome.aspx" passes the check.
            if (!string.IsNullOrEmpty(redirectTo) && !new UrlHelper(HttpContext.Current.Request.RequestContext).IsLocalUrl(redirectTo))
            {
                return null;
            }
            return redirectTo;
        }

        public string GenerateLink(MaintananceInfoNavigationData a_navigationData)
        {
            return PrepareLink("/Pages/MaintenanceInfo.aspx");
        }

        // The output is always a new object, but the result is true only when the request path
        // ends with /Pages/MaintenanceInfo.aspx, compared ordinally without regard to case.
        public bool TryParseFromQueryString(out MaintananceInfoNavigationData a_navigationData)
        {
            a_navigationData = new MaintananceInfoNavigationData();

            return HttpContext.Current.Request.Url.AbsolutePath.EndsWith("/Pages/MaintenanceInfo.aspx", StringComparison.OrdinalIgnoreCase);
        }

        public string GenerateLink(RedirectionNavigationData a_navigationData)
        {
            return PrepareLink(a_navigationData.Url);
        }

        // Redirection links can be generated but not parsed; calling this always throws
        // NotSupportedException.
        public bool TryParseFromQueryString(out RedirectionNavigationData a_navigationData)
        {
            throw new NotSupportedException();
        }

        // ReportPath is added as it is, without URL-encoding, and only when it is non-empty.
        public string GenerateLink(ReportNavigationData a_navigationData)
        {
            var keys = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(a_navigationData.ReportPath))
                keys["ReportPath"] = a_navigationData.ReportPath;

            return PrepareLink($"/Pages/RenderReport.aspx{BuildQueryString(keys)}");
        }

        // Returns false with a null output when ReportPath is missing. Backslashes are turned into
        // forward slashes, so "Sales\Q1" is read as "Sales/Q1".
        public bool TryParseFromQueryString(out ReportNavigationData a_navigationData)
        {
            a_navigationData = null;
            var page = (Page) HttpContext.Current.CurrentHandler;
            if (PageHelper.IsQueryStringKeyPresent(page, "ReportPath"))
            {
                a_navigationData = new ReportNavigationData
                                   {
                                       ReportPath = PageHelper.GetStringFromQueryString(page, "ReportPath").Replace('\\', '/'),
                                   };

                return true;
            }

            return false;
        }

        public string GenerateLink(RightUnavailableNavigationData a_navigationData)
        {
            return PrepareLink("/Pages/RightUnavailable.aspx");
        }

        // The page takes no parameters, so parsing always succeeds.
        public bool TryParseFromQueryString(out RightUnavailableNavigationData a_navigationData)
        {
            a_navigationData = new RightUnavailableNavigationData();

            return true;
        }

        // Writes only the micro-workflow id's Id; the parser rebuilds the VersionId from it.
        public string GenerateLink(StartMicroWorkflowNavigationData a_navigationData)
        {
            return
                PrepareLink($"/Pages/StartMicroWorkflow.aspx?MicroWorkflowId={a_navigationData.MicroWorkflowId.Id}");
        }

        // Recognised only when MicroWorkflowId is present; otherwise it returns false with a null
        // output.
        public bool TryParseFromQueryString(out StartMicroWorkflowNavigationData a_navigationData)
        {
            a_navigationData = null;
            if (PageHelper.IsQueryStringKeyPresent((Page) HttpContext.Current.CurrentHandler, "MicroWorkflowId"))
            {
                a_navigationData = new StartMicroWorkflowNavigationData
                                   {
                                       MicroWorkflowId = PageHelper.GetVersionIdFromQueryString((Page) HttpContext.Current.CurrentHandler, "MicroWorkflowId")
                                   };

                return true;
            }

            return false;
        }

        public string GenerateLink(StartNewWorkflowNavigationData a_navigationData)
        {
            return
                PrepareLink($"/Pages/StartNewWorkflow.aspx?WorkflowId={a_navigationData.WorkflowId.Id}");
        }

        // Recognised only when WorkflowId is present; otherwise it returns false with a null
        // output.
        public bool TryParseFromQueryString(out StartNewWorkflowNavigationData a_navigationData)
        {
            a_navigationData = null;
            if (PageHelper.IsQueryStringKeyPresent((Page) HttpContext.Current.CurrentHandler, "WorkflowId"))
            {
                a_navigationData = new StartNewWorkflowNavigationData
                {
                    WorkflowId = PageHelper.GetVersionIdFromQueryString((Page) HttpContext.Current.CurrentHandler, "WorkflowId")
                };

                return true;
            }

            return false;
        }

        public string GenerateLink(WelcomeNavigationData a_navigationData)
        {
            return PrepareLink("/Pages/Welcome.aspx");
        }

        public bool TryParseFromQueryString(out WelcomeNavigationData a_navigationData)
        {
            a_navigationData = new WelcomeNavigationData();

            return true;
        }

        // Shares Documents.aspx with list and form links; only the WorkflowInstanceId key lets the
        // parsers tell this kind of link apart.
        public string GenerateLink(WorkflowNavigationData a_navigationData)
        {
            return PrepareLink($"/Pages/Documents.aspx?WorkflowInstanceId={a_navigationData.InstanceId}");
        }

        // Parsing a workflow link also loads the instance's current state, so a successful parse
        // costs a service call.
        public bool TryParseFromQueryString(out WorkflowNavigationData a_navigationData)
        {
            var page = (Page) HttpContext.Current.CurrentHandler;
            a_navigationData = null;

            if (PageHelper.IsQueryStringKeyPresent(page, "WorkflowInstanceId"))
            {
                // The service is resolved before the instance id is read, so resolution happens on
                // every URL that has the key.
                IWorkflowInstanceInformation wfInfoService = ObjectBuilder.GetInstance<IWorkflowInstanceInformation>();

                a_navigationData = new WorkflowNavigationData
                {
                    InstanceId = PageHelper.GetGuidFromQueryString("WorkflowInstanceId")
                };
                // Asks the service for the state of the parsed instance id and stores the slim
                // representation that SlimStateRepresentationFactory creates from it.
                a_navigationData.WorkflowState = SlimStateRepresentationFactory.Create(wfInfoService.GetWorkflowState(a_navigationData.InstanceId));

                return true;
            }

            return false;
        }
    }
}

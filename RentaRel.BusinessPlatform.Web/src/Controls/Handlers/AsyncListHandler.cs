/*
 * Serves list data as JSON for the list named in the request, and reads, writes or removes the
 * user's stored column configuration for that list. OnProcessRequest parses ListParameters and
 * answers 404 when the list id is empty or its definition is absent from the version server cache.
 * It then either hands a command to ProcessCommand or runs the list through AsyncListHelper.
 * Before serializing, a constant right on the list definition is checked through IRightsClient.
 * AsyncListHandler derives from AsyncList and adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.Services;
using System.Web.SessionState;
using Newtonsoft.Json;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Common.Web.UserSettings;
using RentaRel.BusinessPlatform.Lists;
using RentaRel.BusinessPlatform.Lists.ControlDefinition;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.Framework;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Web.Controls.Handlers {
    /// <summary>
    /// Summary description for AsyncList
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class AsyncList : Pages.PageHandlers.Handler<AsyncListHandler> {
        /// <summary>
        /// Command codes compared with parameters.Cmd in ProcessCommand.
        /// </summary>
        public const string CMD_GET_USER_SETTING_COL = "GUSC";
        public const string CMD_SET_USER_SETTING_COL = "SUSC";

        public override string RelativeVirtualPath => "~/Pages/AsyncList.aspx";

        protected override void OnProcessRequest(HttpContext context) {
            // Handed to Parse and later returned as logicalColumns in the wrapped response, so
            // whatever Parse puts there reaches the client.
            List<string> logicalColumns = new List<string>();
            ListParameters parameters = ListParameters.Parse(context.Request, logicalColumns);

            if (Guid.Empty == parameters.ListId || ListDefinition.LoadFromVersionServerCache(new VersionId(parameters.ListId)) == null) {
                context.Response.StatusDescription = Resources.Lang.Web.NieZnalezionoListy;
                context.Response.StatusCode = 404;
                return;
            }

            // An empty parameter set gets no body and no error status.
            if (!parameters.IsEmpty) {
                if (!string.IsNullOrWhiteSpace(parameters.Cmd)) {
                    ProcessCommand(parameters, context);
                } else {
                    int totalCount;
                    ListDefinition listDefinition;
                    object returnObject;
                    //if we have a parameter with "simpleRows" (no matter the value), we do not want extra
                    //interfering columns (see below)
                    if (context.Request["simpleRows"] != null) {
                        // Any simpleRows value, even an empty one, returns the bare ExecuteList
                        // result without totalCount or logicalColumns.
                        returnObject = AsyncListHelper.ExecuteList(parameters, out totalCount, out listDefinition);
                    } else {
                        // Members initialize left to right, so records runs ExecuteList and sets
                        // totalCount before totalCount is read.
                        returnObject = new {
                            records = AsyncListHelper.ExecuteList(parameters, out totalCount, out listDefinition), totalCount  = totalCount,
                            logicalColumns = logicalColumns
                        };
                    }

                    object response  = returnObject;
                    // Only a constant right is checked; a null constant or a failed CheckRights
                    // throws UnauthorizedAccessException before anything is written.
                    ConstantValue<VersionId> rootRightValue = listDefinition.Right as ConstantValue<VersionId>;
                    if (rootRightValue != null) {
                        VersionId rootRight = rootRightValue.Constant;
                        if (rootRight == null || !ObjectBuilder.GetInstance<IRightsClient>().CheckRights(rootRight.Id)) {
                            throw new UnauthorizedAccessException(BusinessPlatform.Application.Contracts.Localization.AccessDeniedToViewTheList);
                        }
                    }
                    // Null and default values are kept in the JSON, and dates use the culture's
                    // full date format with seconds.
                    context.Response.Write(KendoBaseControl.SerializeToJson(response, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Include, DateFormatString = CultureTools.GetCorrectDateTimeFormat(DateTimeFormat.FullDateFormatWithSeconds) }));
                }
            }
        }

        private void ProcessCommand(ListParameters parameters, HttpContext context) {
            UserSettings userSettings = ObjectBuilder.GetInstance<UserSettings>();

            // Any other command code writes nothing.
            switch (parameters.Cmd) {
                case CMD_GET_USER_SETTING_COL: {
                        //pobieramy zapamiętaną konfigurację kolumn dla bierzącego Id listy
                        context.Response.Write(userSettings.GetData(parameters.ListId.ToString(), null));
                        break;
                    }
                case CMD_SET_USER_SETTING_COL: {
                        //nadpisujemy//dodajemy nową konfigurację kolumn dla bierzącego Id listy (bądź kasujemy)
                        if (!string.IsNullOrEmpty(parameters.Data)) {
                            // An empty or null Data removes the stored configuration for the list
                            // instead of saving it.
                            userSettings.SetData(parameters.ListId.ToString(), parameters.Data);
                        } else {
                            userSettings.RemoveData(parameters.ListId.ToString());
                        }
                        break;
                    }
            }
        }
    }

    // Ze wzgledu na nazwe handlera i wspolne obslugi wewnetrzne dodana jest klasa dziedziczaca na potrzeby projektu RentaRel.BusinessPlatform.Web
    // Nazwa jest POKRETNA!
    public class AsyncListHandler : AsyncList {

    }
}

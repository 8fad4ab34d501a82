/*
 * Reads cmd, key and data from the query string and, when both cmd and key are present, reads,
 * stores or removes the current user's setting under key through the UserSettings instance from
 * ObjectBuilder. Any other command, or a request lacking cmd or key, leaves the response empty.
 */
using System.Web;
using System.Web.Security;
using System.Web.Services;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.UserSettings;
using RentaRel.Framework;
using System.Web.SessionState;
using RentaRel.BusinessPlatform.Web.Resources.Lang;

namespace RentaRel.BusinessPlatform.Web.Controls.Handlers {
    /// <summary>
    /// Summary description for UserSettings
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class UserSettingsHandler : Web.Controls.Pages.PageHandlers.Handler<UserSettingsHandler>
    {
        public override string RelativeVirtualPath => "~/UserSettings.aspx";

        protected override void OnProcessRequest(HttpContext context)
        {
            var settingsCommand = new UserSettingsCommand(context.Request);
            if (settingsCommand.IsSet)
            {
                UserSettings userSettings = ObjectBuilder.GetInstance<UserSettings>();

                switch (settingsCommand.Command)
                {
                    case "GetData":
                        {
                            //pobieramy zapamiętaną konfigurację kolumn dla bierzącego Id listy
                            context.Response.Write(userSettings.GetData(settingsCommand.ElementId, null));
                            break;
                        }
                    // SetData is called even when Data is null or empty, unlike the list handler's
                    // column command; removing an entry takes the separate RemoveData command.
                    case "SetData":
                        //nadpisujemy//dodajemy nową konfigurację kolumn dla bierzącego Id listy (bądź kasujemy)
                        userSettings.SetData(settingsCommand.ElementId, settingsCommand.Data);
                        break;
                    case "RemoveData":
                        userSettings.RemoveData(settingsCommand.ElementId);
                        break;
                }
            }
        }

        /// <summary>
        /// Holds the three request values captured once by the constructor; the properties are
        /// get-only, so they never change afterwards.
        /// </summary>
        private class UserSettingsCommand
        {
            public string Command { get; }

            public string ElementId { get; }

            public string Data { get; }

            /// <summary>
            /// A command is executed only when both cmd and key are present; a missing data value
            /// passes null to SetData.
            /// </summary>
            public bool IsSet => !string.IsNullOrEmpty(Command) && !string.IsNullOrEmpty(ElementId);

            /// <summary>
            /// Only the query string is read, so values sent in a posted form body are ignored and
            /// the command counts as not set.
            /// </summary>
            public UserSettingsCommand(HttpRequest request)
            {
                Command = request.QueryString["cmd"];
                ElementId = request.QueryString["key"];
                Data = request.QueryString["data"];
            }
        }
    }
}

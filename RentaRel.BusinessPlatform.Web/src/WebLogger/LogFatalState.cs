/*
 * Forwards each message to the framework logger at fatal level.
 */
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Web.WebLogger;

public class LogFatalState : BaseLogState
{
    public override void Log(string a_logMessage)
    {
        Logger.LogFatal(a_logMessage);
    }
}

/*
 * Forwards each message to the framework logger at debug level.
 */
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Web.WebLogger;

public class LogDebugState : BaseLogState
{
    public override void Log(string a_logMessage)
    {
        Logger.LogDebug(a_logMessage);
    }
}

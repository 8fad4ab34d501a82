/*
 * Forwards each message to the framework logger at warning level.
 */
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Web.WebLogger;

public class LogWarningState : BaseLogState
{
    public override void Log(string a_logMessage)
    {
        Logger.LogWarning(a_logMessage);
    }
}

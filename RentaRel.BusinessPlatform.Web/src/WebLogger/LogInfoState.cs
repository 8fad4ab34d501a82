/*
 * Forwards each message to the framework logger at info level.
 */
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Web.WebLogger;

public class LogInfoState : BaseLogState
{
    public override void Log(string a_logMessage)
    {
        Logger.LogInfo(a_logMessage);
    }
}

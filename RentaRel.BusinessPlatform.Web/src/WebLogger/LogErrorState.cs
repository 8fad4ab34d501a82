/*
 * Forwards each message to the framework logger at error level.
 */
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Web.WebLogger;

public class LogErrorState : BaseLogState
{
    public override void Log(string a_logMessage)
    {
        Logger.LogError(a_logMessage);
    }
}

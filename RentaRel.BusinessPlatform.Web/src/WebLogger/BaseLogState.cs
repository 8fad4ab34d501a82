/*
 * Abstraction for writing a message at a log level fixed by the subclass.
 */
namespace RentaRel.BusinessPlatform.Web.WebLogger;

public abstract class BaseLogState
{
    public abstract void Log(string a_logMessage);
}

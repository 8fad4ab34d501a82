using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Web.Exceptions
{
    /// <summary>
    /// A page or control that tells what it showed when an error happened (kept with the exception id).
    /// </summary>
    public interface IAdditionalErrorInformation
    {
        Dictionary<string, string> GetErrorContext();
    }
}

/*
 * Exception for when information about a web service method cannot be obtained; its message fills
 * a localized resource format with the function name and the URL, or a localized fallback text
 * when the URL is null.
 */
using System;

using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities.Exceptions
{
    internal class WebServiceMethodUnavailableException : Exception
    {
        public WebServiceMethodUnavailableException(string functionName, string url)
            : base(
                string.Format(
                    WorkflowServices.NieMoznaPobracInformacjiOMetodzie0SprawdzCzyUsluga1JestZOsiagalnaOrazCzyTakaMetodaIstnieje,
                    functionName, url ?? WorkflowServices.BrakAdresuUslugi))
        {
        }
    }
}

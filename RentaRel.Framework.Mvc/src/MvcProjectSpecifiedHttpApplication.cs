/*
 * Writes every exception recorded for the current request to the log when the application error
 * event fires, using each exception's message as the log text.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using RentaRel.Framework.Mvc.Exceptions;
using RentaRel.Framework.Log;

namespace RentaRel.Framework.Mvc
{
    /// <summary>
    /// Klasa globalnego obiektu Application dziedziczaca z ProjectSpecifiedHttpApplication
    /// </summary>
    public class MvcProjectSpecifiedHttpApplication: ProjectSpecifiedHttpApplication,
        IProjectSpecifiedHttpApplication
    {
        public override void Application_Error(object sender, EventArgs e)
        {
            foreach (Exception ex in HttpContext.Current.AllErrors.Where(x => x != null))
            {
                // Every recorded error is logged, not only the last one.
                Logger.LogError(ex.Message, ex);
            }
        }
    }
}

/*
 * Abstract base for the error controls, giving them read access to the current request's error,
 * its id, its time and its formatted context information. INamingContainer keeps the IDs of child
 * controls unique under each instance.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Exceptions;

namespace RentaRel.BusinessPlatform.Web.Controls.ErrorInformer {
    public abstract class ErrorInformer : WebControl, INamingContainer {
        /// <summary>
        /// Prefers the exception kept by StoreLastError over the server's current last error.
        /// </summary>
        protected Exception LastException { get { return Page.Server.GetStoredOrLastError(); } }

        protected Guid LastExceptionId { get { return Exceptions.ExceptionContextManager.GetExceptionId(); } }

        protected DateTime LastExceptionDate { get { return Exceptions.ExceptionContextManager.GetExceptionDate(); } }

        protected string LastExceptionContextInfo { get { 
            return Exceptions.ExceptionContextManager.GetFormattedExceptionContextInformation();
            } 
        }
    }
}

/*
 * Single entry point for the sign-on exchange. It parses the posted form, lets CommandFactory pick
 * a command from those fields, and runs the command against the same context.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web
{
    using System.Web;
    using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web;

    /// <summary>
    /// Implements HTTP handler for request and response generating. 
    /// </summary>
    public class FrontController : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        #region Public methods

        /// <inheritdoc/>
        public void ProcessRequest(HttpContext a_context)
        {
            // The parsed data decides only which command is chosen. The command then reads what it
            // needs from the context itself.
            CommandFactory.Make(new PostBindingParser(a_context).Data).Execute(a_context);
        }

        /// <inheritdoc/>
        public bool IsReusable
        {
            get { return true; }
        }
        #endregion
    }
}

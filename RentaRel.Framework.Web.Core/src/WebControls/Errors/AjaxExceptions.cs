/*
 * Two factories, one for AJAX errors and one for JavaScript errors, each lazily resolving its
 * handler through ObjectBuilder.GetInstance and handing it out through a static Instance property.
 */
using System.Web;

namespace RentaRel.Framework.Web.Core.WebControls.Errors
{
    public class AjaxExceptionFactory
    {
        private IAjaxExceptionHandler m_Instance;
        private static AjaxExceptionFactory Ae_oAjaxException;

        public static AjaxExceptionFactory Factory
        {
            get
            {
                if (Ae_oAjaxException == null)
                    Ae_oAjaxException = new AjaxExceptionFactory();
                return Ae_oAjaxException;
            }
        }

        /// <summary>
        /// Resolves the handler on first access; later reads return the stored handler without
        /// taking the lock.
        /// </summary>
        public static IAjaxExceptionHandler Instance
        {
            get
            {
                Factory.GetInstance();
                return Factory.m_Instance;
            }
        }

        private void GetInstance()
        {
            if (m_Instance != null)
                return;
            // Locks on the factory object, which is not null here because the call came through
            // Factory. The second null check stops a thread that waited on the lock from resolving
            // again.
            lock (Ae_oAjaxException)
            {
                if (m_Instance != null)
                    return;

                m_Instance = ObjectBuilder.GetInstance<IAjaxExceptionHandler>();
            }
        }
    }

    public class JsExceptionFactory
    {
        private IJsExceptionHandler m_Instance;
        private static JsExceptionFactory Je_oAjaxException;

        public static JsExceptionFactory Factory
        {
            get
            {
                if (Je_oAjaxException == null)
                    Je_oAjaxException = new JsExceptionFactory();
                return Je_oAjaxException;
            }
        }

        public static IJsExceptionHandler Instance
        {
            get
            {
                Factory.GetInstance();
                return Factory.m_Instance;
            }
        }

        private void GetInstance()
        {
            if (m_Instance != null)
                return;
            // The same double-checked pattern as the AJAX factory, with its own lock object.
            lock (Je_oAjaxException)
            {
                if (m_Instance != null)
                    return;

                m_Instance = ObjectBuilder.GetInstance<IJsExceptionHandler>();
            }
        }
    }
}

/*
 * Lazily builds one IAjaxExceptionHandler through ObjectBuilder and hands the same object out
 * through the static Instance property. A factory object is itself created on first access.
 */
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.Errors
{
    public class AjaxExceptionFactory
    {
        private IAjaxExceptionHandler _instance;
        private static AjaxExceptionFactory Sm_ajaxException;

        public static AjaxExceptionFactory Factory => Sm_ajaxException ?? (Sm_ajaxException = new AjaxExceptionFactory());

	    public static IAjaxExceptionHandler Instance
        {
            get
            {
                Factory.GetInstance();
                return Factory._instance;
            }
        }

        private void GetInstance()
        {
            if (_instance == null)
            {
                // The lock is taken on the factory object, and the repeated null test inside it
                // keeps a waiting thread from building a second handler.
                lock (Sm_ajaxException)
                {
                    if (_instance == null)
                        _instance = ObjectBuilder.GetInstance<IAjaxExceptionHandler>();
                }
            }
        }
    }
}

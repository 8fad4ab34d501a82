/*
 * Supplies one shared IUserSessionIdManager, built through ObjectBuilder with the argument
 * "AppSession" on the first read of Instance and returned unchanged after that.
 */
namespace RentaRel.Framework.Web.Core.Navigation.QueryNavigator
{
    public class UserSessionIdFactory
    {
        #region Private Static Members
        private static UserSessionIdFactory Sm_oFactory = null;
        #endregion

        #region Private Members
        private IUserSessionIdManager m_Instance = null;
        #endregion Private Members

        #region Public Static Properties

        /// <summary>
        /// Creates the factory object on first access; GetInstance then uses that object as its
        /// lock target.
        /// </summary>
        public static UserSessionIdFactory Factory
        {
            get {
                if (Sm_oFactory == null)
                {
                    Sm_oFactory = new UserSessionIdFactory();
                }

                return Sm_oFactory;
            }
        }

        public static IUserSessionIdManager Instance
        {
            get {
                Factory.GetInstance();
                return Factory.m_Instance;
            }
        }
        #endregion

        private void GetInstance()
        {
            // Checked before and after taking the lock so that concurrent first reads build the
            // manager only once; if ObjectBuilder returns null, the next read tries again.
            if (m_Instance == null)
            {
                lock (Sm_oFactory)
                {
                    if (m_Instance == null)
                    {
                        m_Instance =
                            ObjectBuilder.GetInstance<IUserSessionIdManager>
                            ("AppSession");
                    }
                }
            }
        }
    }
}

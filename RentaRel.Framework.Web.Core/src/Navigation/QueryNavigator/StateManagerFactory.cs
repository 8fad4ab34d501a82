/*
 * Keeps one IStateManager, built by ObjectBuilder on the first request and reached through the
 * lazily created factory object, whose monitor guards the build.
 */
namespace RentaRel.Framework.Web.Core.Navigation.QueryNavigator
{
	public class StateManagerFactory
	{
		private IStateManager m_Instance = null;
		private static StateManagerFactory Sm_oStateManager = null;

		public static StateManagerFactory Factory
		{
			get {
				if (Sm_oStateManager == null)
				{
					Sm_oStateManager = new StateManagerFactory();
				}

				return Sm_oStateManager;
			}
		}

		public static IStateManager Instance
		{
			get {
				Factory.GetInstance();
				return Factory.m_Instance;
			}
		}

		/// <summary>
		/// Skips the call when no manager could be built; otherwise it forwards the user ID to the
		/// shared manager's ClearAll.
		/// </summary>
		public static void ClearAll(string a_strUserID)
		{
			if (Instance != null)
			{
				Instance.ClearAll(a_strUserID);
			}
		}

		private void GetInstance()
		{
			if (m_Instance == null)
			{
				lock (Sm_oStateManager)
				{
					if (m_Instance == null)
					{
						m_Instance = ObjectBuilder.GetInstance<IStateManager>();
					}
				}
			}
		}

	}
}

/*
 * Hands out one IEncodeManager, built by ObjectBuilder on first use. Instance goes through
 * Factory, which creates the factory object lazily, and GetInstance then locks on that object to
 * build the manager once.
 */
namespace RentaRel.Framework.Web.Core.Navigation.QueryNavigator
{
	public class EncodeManagerFactory
	{

		private static EncodeManagerFactory Sm_oSingleton;

		private IEncodeManager m_Instance;

		public static EncodeManagerFactory Factory
		{
			get {
				if (Sm_oSingleton == null)
				{
					Sm_oSingleton = new EncodeManagerFactory();
				}

				return Sm_oSingleton;
			}
		}

		public static IEncodeManager Instance
		{
			get {
				Factory.GetInstance();
				return Factory.m_Instance;
			}
		}

		private void GetInstance()
		{
			if (m_Instance == null)
			{
				lock (Sm_oSingleton)
				{
					if (m_Instance == null)
					{
						m_Instance = ObjectBuilder.GetInstance<IEncodeManager>();
					}
				}
			}
		}

	}
}

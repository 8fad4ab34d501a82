/*
 * Base for settings classes that read typed appSettings values through one AppSettingsReader,
 * created on the first call to any of the three getters and reused afterwards.
 */
using System.Configuration;

namespace RentaRel.BusinessPlatform.Common.Web
{
	public class BaseProperties
	{
		public BaseProperties()
		{
		}

		protected int GetInt32( string a_strName )
		{
			if( m_appSettingsReader == null )
				m_appSettingsReader = new AppSettingsReader();
			// GetValue converts the stored text to the type passed in, so the unboxing cast
			// matches it.
			return (int)m_appSettingsReader.GetValue(a_strName, typeof(int) );
		}
		protected string GetString(string a_strName)
		{
			if( m_appSettingsReader == null )
				m_appSettingsReader = new AppSettingsReader();
			return (string)m_appSettingsReader.GetValue(a_strName, typeof(string) );
		}
		protected bool GetBoolean(string a_strName)
		{
			if( m_appSettingsReader == null )
				m_appSettingsReader = new AppSettingsReader();	
			return (bool)m_appSettingsReader.GetValue(a_strName, typeof(bool) );
		}
		private AppSettingsReader m_appSettingsReader = null;
	}
}

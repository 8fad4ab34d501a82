/*
 * Reads the WebLocalizationConfig section, a list of entries that each pair a charset and an
 * optional language with a target type such as JavaScript or Page. Config loads the section once
 * under a double-checked lock, and Settings caches the collection. The collection's JSCharset
 * property looks up the charset of the JavaScript entry.
 */
using System;

using System.Configuration;

using RentaRel.Framework.Web.Core.WebControls;


namespace RentaRel.Framework.Web.Core.Configuration
{
	public class WebLocalizationConfig : ConfigurationSection
	{
		public const string TYPE_JAVASCRIPT = "JavaScript";

		public const string TYPE_PAGE = "Page";

		private static readonly Object lockMonitor = new Object();

		private static WebLocalizationConfig m_oConfig = null;
		private WebLocalizationConfigCollection m_oSettings;

		public static WebLocalizationConfig Config
		{
			get {
				if (m_oConfig == null)
				{
					lock (lockMonitor)
					{
						if (m_oConfig == null)
						{
							m_oConfig = ConfigurationManager.GetSection("WebLocalizationConfig") as WebLocalizationConfig;
						}
					}
				}

				return m_oConfig;
			}
		}

		[ConfigurationProperty("Settings")]
		public WebLocalizationConfigCollection Settings
		{
			get {
				if (m_oSettings == null)
				{
					m_oSettings = this["Settings"] as WebLocalizationConfigCollection;
				}

				return m_oSettings;
			}
		}
	}

	public class WebLocalizationConfigItem : ConfigurationElement
	{
		[ConfigurationProperty("charset", IsRequired = true)]
		public string Charset
		{
			get {
				return this["charset"] as string;
			}
		}

		[ConfigurationProperty("lang", IsRequired = false)]
		public string Lang
		{
			get {
				return this["lang"] as string;
			}
		}

		[ConfigurationProperty("type", IsRequired = true)]
		public string ObjectType
		{
			get {
				return this["type"] as string;
			}
		}
	}

	public class WebLocalizationConfigCollection : ConfigurationElementCollection
	{
		public WebLocalizationConfigItem this[int index]
		{
			get {
				return BaseGet(index) as WebLocalizationConfigItem;
			}

			// Replaces the element at the index by removing it before inserting the new one at
			// that position.
			set {
				if (BaseGet(index) != null)
				{
					BaseRemoveAt(index);
				}
				BaseAdd(index, value);
			}
		}

		protected override ConfigurationElement CreateNewElement()
		{
			return new WebLocalizationConfigItem();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			// Entries are keyed by the type attribute, so the JavaScript and Page entries are told
			// apart by it.
			return ((WebLocalizationConfigItem)element).ObjectType;
		}
		private string m_JSCharset;

		public string JSCharset
		{
			get {
				// The first entry whose type equals TYPE_JAVASCRIPT, compared case-sensitively,
				// supplies the charset, which is then cached. Without such an entry the result is
				// null, and the scan repeats on every read.
				if (m_JSCharset == null)
				{
					foreach (WebLocalizationConfigItem a_config in this)
					{
						if (a_config.ObjectType == WebLocalizationConfig.TYPE_JAVASCRIPT)
						{
							m_JSCharset = a_config.Charset;
							break;
						}
					}
				}

				return m_JSCharset;
			}
		}
	}
}

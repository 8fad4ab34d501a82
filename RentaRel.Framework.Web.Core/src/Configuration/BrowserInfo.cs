/*
 * Maps the BrowserInfo section of the application configuration onto typed objects: required and
 * recommended browser lists, statistics provider entries, two notification elements and a Cookie
 * flag. Config loads the section once through ConfigurationManager and keeps it in a static field.
 * Each collection property reads its element from the section on first use and then returns the
 * stored reference. The browser collections key their BrowserConfigItem entries by name, and the
 * statistics collection keys its StatisticsConfigItem entries by provider type.
 */
using System;

using System.Configuration;

using RentaRel.Framework.Web.Core.WebControls;

namespace RentaRel.Framework.Web.Core.Configuration
{
	public class BrowserInfo : ConfigurationSection
	{
		private static readonly Object lockMonitor = new Object();

		private static BrowserInfo m_oConfig = null;
		private RequiredBrowsersCollection m_colRequiredBrowsers;
		private RecommendedBrowsersCollection m_colRecommendedBrowsers;
		private StatisticsCollection m_colStatistics;

		public static BrowserInfo Config
		{
			get {
				// The lock is taken on every read, so only one thread runs the load. If the
				// section is missing or is not a BrowserInfo, the field stays null and the next
				// read tries again.
				lock (lockMonitor)
				{
					if (m_oConfig == null)
					{
						m_oConfig = ConfigurationManager.GetSection("BrowserInfo") as BrowserInfo;
					}
				}

				return m_oConfig;
			}
		}

		[ConfigurationProperty("RequiredBrowsers")]
		public RequiredBrowsersCollection RequiredBrowsers
		{
			get {
				if (m_colRequiredBrowsers == null)
				{
					m_colRequiredBrowsers = this["RequiredBrowsers"] as RequiredBrowsersCollection;
				}

				return m_colRequiredBrowsers;
			}
		}

		[ConfigurationProperty("RecommendedBrowsers")]
		public RecommendedBrowsersCollection RecommendedBrowsers
		{
			get {
				if (m_colRecommendedBrowsers == null)
				{
					m_colRecommendedBrowsers = this["RecommendedBrowsers"] as RecommendedBrowsersCollection;
				}

				return m_colRecommendedBrowsers;
			}
		}

		[ConfigurationProperty("Statistics")]
		public StatisticsCollection Statistics
		{
			get {
				if (m_colStatistics == null)
				{
					m_colStatistics = this["Statistics"] as StatisticsCollection;
				}

				return m_colStatistics;
			}
		}

		[ConfigurationProperty("ErrorNotification", IsRequired = false)]
		public BrowserInfoNotification ErrorNotification
		{
			// Cast from the raw property value; unlike the collection properties, the result is
			// not kept in a field, so each read goes through the indexer.
			get { return (BrowserInfoNotification)this["ErrorNotification"]; }
		}

		[ConfigurationProperty("InfoNotification", IsRequired = false)]
		public BrowserInfoNotification InfoNotification
		{
			get { return (BrowserInfoNotification)this["InfoNotification"]; }
		}

		[ConfigurationProperty("Cookie", IsRequired = false)]
		public bool Cookie
		{
			get { return (bool)this["Cookie"]; }
		}
	}

	public class BrowserConfigItem : ConfigurationElement
	{
		/// <summary>
		/// Values assigned through the setters are kept in these fields and take precedence over
		/// what the configuration file supplies.
		/// </summary>
		private string m_name = null;
		private BrowserType m_browser = BrowserType.Unknown;
		private int? m_major = null;
		private double? m_minor = null;
		private string m_link = null;

		[ConfigurationProperty("name", IsRequired = true)]
		public string Name
		{
			get {
				// The name from the file is never stored here: until a value is set, every read
				// returns the name attribute afresh, and Link below behaves the same way.
				if (m_name == null)
				{
					return this["name"] as string;
				}

				return m_name;
			}

			set { m_name = value; }
		}

		[ConfigurationProperty("browser", IsRequired = true)]
		public BrowserType Browser
		{
			get {
				// Unknown doubles as the not-yet-read marker, so a configured value of Unknown is
				// re-read on each access, and setting Unknown makes the getter fall back to the
				// file.
				if (m_browser == BrowserType.Unknown)
				{
					m_browser = (BrowserType)this["browser"];
				}
				return m_browser;
			}

			set { m_browser = value; }
		}

		[ConfigurationProperty("major", IsRequired = false)]
		public int? Major
		{
			get {
				if (m_major == null && this["major"] != null)
				{
					m_major = Convert.ToInt32(this["major"]);
				}
				return m_major;
			}

			set { m_major = value; }
		}

		[ConfigurationProperty("minor", IsRequired = false)]
		public double? Minor
		{
			get {
				if (m_minor == null && this["minor"] != null)
				{
					m_minor = Convert.ToDouble(this["minor"]);
				}
				return m_minor;
			}

			set { m_minor = value; }
		}

		[ConfigurationProperty("link", IsRequired = false)]
		public string Link
		{
			get {
				if (m_link == null)
				{
					return this["link"] as string;
				}

				return m_link;
			}

			set { m_link = value; }
		}
	}

	public class RequiredBrowsersCollection : ConfigurationElementCollection
	{
		public BrowserConfigItem this[int index]
		{
			get {
				return BaseGet(index) as BrowserConfigItem;
			}

			set {
				// Replaces the element at the index: the old one is removed first, so the new one
				// takes its position instead of being inserted ahead of it.
				if (BaseGet(index) != null)
				{
					BaseRemoveAt(index);
				}
				BaseAdd(index, value);
			}
		}

		protected override ConfigurationElement CreateNewElement()
		{
			return new BrowserConfigItem();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			// Entries are keyed by Name, so the name attribute identifies each browser entry
			// within the collection.
			return ((BrowserConfigItem)element).Name;
		}
	}

	public class RecommendedBrowsersCollection : ConfigurationElementCollection
	{
		public BrowserConfigItem this[int index]
		{
			get {
				return BaseGet(index) as BrowserConfigItem;
			}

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
			return new BrowserConfigItem();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((BrowserConfigItem)element).Name;
		}
	}

	public class StatisticsConfigItem : ConfigurationElement
	{
		private string m_providerType = null;

		[ConfigurationProperty("type", IsRequired = true)]
		public string ProviderType
		{
			get {
				if (m_providerType == null)
				{
					m_providerType = this["type"] as string;
				}

				return m_providerType;
			}

			set { m_providerType = value; }
		}
	}

	public class StatisticsCollection : ConfigurationElementCollection
	{
		public StatisticsConfigItem this[int index]
		{
			get {
				return BaseGet(index) as StatisticsConfigItem;
			}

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
			return new StatisticsConfigItem();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			// Statistics entries are keyed by their provider type string.
			return ((StatisticsConfigItem)element).ProviderType;
		}
	}
}

/*
 * Element under WebControlConfig's WebSectionStateManager entry: a required DataProvider string
 * and an optional ConnectionStringName, each read through the configuration indexer on every
 * access.
 */
using System;
using System.Configuration;

namespace RentaRel.Framework.Web.Core.Configuration.WebControlSections
{
	public class WebSectionStateManagerConfig : ConfigurationElement
	{
		[ConfigurationProperty("ConnectionStringName", IsRequired = false)]
		public String ConnectionStringName
		{
			get { return this["ConnectionStringName"] as String; }
		}

		[ConfigurationProperty("DataProvider", IsRequired = true)]
		public String DataProvider
		{
			get { return this["DataProvider"] as String; }
		}
	}
}

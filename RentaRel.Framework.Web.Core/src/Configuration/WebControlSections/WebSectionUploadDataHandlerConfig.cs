/*
 * Settings element read from WebControlConfig under the WebSectionUploadDataHandlerConfig key. It
 * holds a required Handler string plus optional ConnectionStringName and Folder strings, each read
 * straight from the configuration indexer.
 */
#region Using Directives
using System.Configuration;
#endregion Using Directives

namespace RentaRel.Framework.Web.Core.Configuration.WebControlSections
{
    public class WebSectionUploadDataHandlerConfig : ConfigurationElement
	{
		#region Properties

		[ConfigurationProperty("ConnectionStringName", IsRequired = false)]
		public string ConnectionStringName
		{
			get { return this["ConnectionStringName"] as string; }
		}

		/// <summary>
		/// Default folder where uploaded files will be stored
		/// </summary>
		[ConfigurationProperty("Folder", IsRequired = false)]
		public string Folder
		{
			get { return this["Folder"] as string; }
		}

		/// <summary>
		/// The only attribute the file must supply for this element.
		/// </summary>
		[ConfigurationProperty("Handler", IsRequired = true)]
		public string Handler
		{
			get { return this["Handler"] as string; }
		}

		#endregion Properties
	}
}

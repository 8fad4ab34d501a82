/*
 * Maps a configuration section onto typed objects. The configuration system fills SpecialPages
 * with one SpecialPage element per SpecialPage child tag, reads the URL, DESCRIPTION and
 * IDENTIFIER attributes as strings, and identifies each entry by its Url.
 */
namespace RentaRel.BusinessPlatform.Menu.Configuration
{
	using System.Configuration;
	using RentaRel.BusinessPlatform.Common;
	using RentaRel.BusinessPlatform.Core.Configuration;

	/// <summary>
	/// The special pages configuration section.
	/// </summary>
	public sealed class SpecialPagesConfigurationSection : ConfigurationSection
	{
		/// <summary>
		/// Gets the special pages.
		/// </summary>
		[ConfigurationProperty("SpecialPages", IsDefaultCollection = false)]
		public SpecialPageCollection SpecialPages
		{
			get { return (SpecialPageCollection)this["SpecialPages"]; }
		}

		/// <summary>
		/// The attribute names expected in the configuration markup are the upper-case constants
		/// below, so renaming a constant changes the markup that must be written.
		/// </summary>
		internal sealed class SpecialPage : ConfigurationElement
		{
			/// <summary>
			/// The url property.
			/// </summary>
			private const string UrlProperty = "URL";

			/// <summary>
			/// The description property.
			/// </summary>
			private const string DescriptionProperty = "DESCRIPTION";

			/// <summary>
			/// The identifier property.
			/// </summary>
			private const string IdentifierProperty = "IDENTIFIER";

			/// <summary>
			/// The validator rejects a URL that contains a double quote character.
			/// </summary>
			[ConfigurationProperty(UrlProperty, DefaultValue = "", IsKey = true, IsRequired = true)]
			[StringValidator(InvalidCharacters = "\"")]
			public string Url
			{
				get { return (string)this[UrlProperty]; }
				set { this[UrlProperty] = value; }
			}

			[ConfigurationProperty(DescriptionProperty, DefaultValue = "", IsKey = true, IsRequired = true)]
			public string Description
			{
				// The stored text goes through the localization helper on every read, while the
				// setter stores the text unchanged.
				get { return CultureTools.GetLocalizedString((string)this[DescriptionProperty]); }

				set { this[DescriptionProperty] = value; }
			}

			[ConfigurationProperty(IdentifierProperty, DefaultValue = "", IsKey = true, IsRequired = true)]
			public string Identifier
			{
				get { return (string)this[IdentifierProperty]; }

				set { this[IdentifierProperty] = value; }
			}
		}

		/// <summary>
		/// AddItemName makes each SpecialPage child tag add one element to this collection.
		/// </summary>
		[ConfigurationCollection(typeof(SpecialPage), CollectionType = ConfigurationElementCollectionType.BasicMap, AddItemName = "SpecialPage")]
		public sealed class SpecialPageCollection : ConfigurationElementCollection
		{
			protected override ConfigurationElement CreateNewElement()
			{
				return new SpecialPage();
			}

			protected override object GetElementKey(ConfigurationElement element)
			{
				// The base collection matches elements by their Url alone.
				return ((SpecialPage)element).Url;
			}
		}
	}
}

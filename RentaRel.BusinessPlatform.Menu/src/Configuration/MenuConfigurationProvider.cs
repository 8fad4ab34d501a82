namespace RentaRel.BusinessPlatform.Menu.Configuration
{
	using System.Configuration;
	using System.Linq;
	using RentaRel.Framework;
	using RentaRel.BusinessPlatform.Core.Configuration;
	using RentaRel.BusinessPlatform.ReportDesigner.BusinessLogic;
	using RentaRel.BusinessPlatform.ReportDesigner.Contracts;

	/// <summary>
	/// The menu configuration provider.
	/// </summary>
	public class MenuConfigurationProvider : IMenuConfiguration
	{
		/// <summary>
		/// The rs configured.
		/// </summary>
		private bool? m_rsIsConfigured;

		/// <summary>
		/// Gets a value indicating whether is configured.
		/// </summary>
		private bool RsIsConfigured
		{
			get
			{
				// The configured state is queried once per provider instance and then cached,
				// including a false result.
				return this.m_rsIsConfigured
				       ?? (this.m_rsIsConfigured = ObjectBuilder.GetInstance<IRSManager>().IsConfigured()).Value;
			}
		}

		/// <summary>
		/// Gets the reports.
		/// </summary>
		public CatalogElement[] Reports
		{
			get
			{
				// Without a configured report server an empty array is returned, so callers never
				// reach the report server.
				if (!this.RsIsConfigured)
				{
					return new CatalogElement[0];
				}

				var rsManager = ObjectBuilder.GetInstance<IRSManager>();
				return rsManager.ListChildren();
			}
		}

		/// <summary>
		/// The special pages section.
		/// </summary>
		private const string SpecialPagesSection = "SpecialPages";

		/// <summary>
		/// The m_special pages configuration section.
		/// </summary>
		private readonly SpecialPagesConfigurationSection m_specialPagesConfigurationSection =
			ConfigurationLoader.GetSection<SpecialPagesConfigurationSection>(SpecialPagesSection, true);

		/// <summary>
		/// Gets the special pages.
		/// </summary>
		public SpecialPage[] SpecialPages
		{
			get
			{
				// Configuration elements are copied into public SpecialPage objects, so callers
				// never get the internal configuration type.
				return
					this.m_specialPagesConfigurationSection.SpecialPages.Cast<SpecialPagesConfigurationSection.SpecialPage>()
						.Select(item => new SpecialPage() { Url = item.Url, Description = item.Description, Identifier = item.Identifier })
						.ToArray();
			}
		}
	}
}

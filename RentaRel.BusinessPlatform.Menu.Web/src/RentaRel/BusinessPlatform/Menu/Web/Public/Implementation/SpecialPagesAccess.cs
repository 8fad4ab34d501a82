using System;
using System.Linq;
using System.Web;
using RentaRel.BusinessPlatform.Menu.Configuration;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Menu.Web.Public.Implementation
{
	public class SpecialPagesAccess : ISpecialPagesAccess
	{
		private readonly IRightsClient m_rights;

		public SpecialPagesAccess(IRightsClient a_rights)
		{
			m_rights = a_rights;
		}

		public bool CheckAccess(string a_url)
		{
			var urlDecoded = HttpUtility.UrlDecode(a_url);

			var menuConfiguration = ObjectBuilder.GetInstance<IMenuConfiguration>();
			// Matched by case-insensitive URL prefix on the decoded URL; if several special pages
			// match, the one with the longest URL is used.
			var page = menuConfiguration.SpecialPages
				.Where(p => urlDecoded.StartsWith(p.Url, StringComparison.InvariantCultureIgnoreCase))
				.OrderByDescending(p => p.Url.Length)
				.FirstOrDefault();
			// URLs not listed as special pages are always allowed.
			if (page == null)
			{
				return true;
			}

			Guid right = m_rights.GetRight(new Guid("2E1B28AC-703D-4302-B5C8-696BDBA85EBB"), page.Identifier);
			return m_rights.CheckRights(right);
		}
	}
}

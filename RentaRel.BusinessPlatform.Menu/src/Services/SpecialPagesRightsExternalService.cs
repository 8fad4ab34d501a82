/*
 * Exposes the special pages from the menu configuration as a set of external rights, identified by
 * a fixed GUID and named and described through localized menu resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Menu.Configuration;
using RentaRel.BusinessPlatform.Menu.Resources.Lang;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Menu.Services
{
    public class SpecialPagesRightsExternalService : IRightsExternalService
    {
        /// <summary>
        /// SpecialPageUrlData.Right passes this same GUID literal to the rights client, so the two
        /// must stay equal for page rights to resolve against this set.
        /// </summary>
        public const String ID = "2E1B28AC-703D-4302-B5C8-696BDBA85EBB"; 
        public string Description
        {
            get { return Resources.Lang.Menu.ZestawDostepnychStronSpecjalnych; }
        }

        public Guid Id
        {
            get { return new Guid(ID); }
        }

        public IEnumerable<ExternalRight> Items
        {
            get { 
                // Rebuilt from the configuration on every read; each page becomes a right keyed by
                // Identifier, and its Description property is then overwritten with the page Url.
                return ObjectBuilder.GetInstance<IMenuConfiguration>().SpecialPages.Select(p => new ExternalRight(p.Identifier, p.Description){Description = p.Url});
            }
        }

        public string Name
        {
            get { return Resources.Lang.Menu.StronySpecjalne; }
        }
    }
}

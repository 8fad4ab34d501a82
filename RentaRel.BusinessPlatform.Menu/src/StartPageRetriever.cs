/*
 * Picks the current user's start page by scanning mappings in list order. The first right mapping
 * whose right the client check grants, or the first role mapping naming one of the user's roles,
 * wins. The result is null when nothing matches or the list is null or empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.Framework;
using RentaRel.VersionServer;
using RentaRel.VersionServer.Exceptions;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Menu.Contracts;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.Framework.Serialization.PlugIns.Xml;

namespace RentaRel.BusinessPlatform.Menu
{
    /// <summary>
    /// Deserializacja kolekcji do pobierania startpage do obsługi VBP.6.xx
    /// </summary>
    public sealed class StartPageRetriever
    {
        [XmlSealedType(typeof(List<StartPageMapping>))]
        public List<StartPageMapping> Items { get; set; }

        public IUrlData GetStartPage()
        {
            if (Items == null || Items.Count == 0)
                return null;

            // Roles are fetched only if a role mapping is reached, and compared ignoring case, so
            // "Admin" matches "admin".
            var userRoles = new Lazy<HashSet<string>>(() => new HashSet<string>(
                ObjectBuilder.GetInstance<IUserInfo>().Roles,
                StringComparer.InvariantCultureIgnoreCase));

            var rightsHelper = ObjectBuilder.GetInstance<IRightsClient>();

            foreach (StartPageMapping item in Items)
            {
                RightStartPageMapping rightsItem = item as RightStartPageMapping;
                if (rightsItem != null)
                {
                    if (!rightsHelper.CheckRights(rightsItem.RightVersionId.Id))
                        continue;

                    // Order decides priority: an earlier matching mapping hides every later one.
                    return item.StartPage;
                }

                RoleStartPageMapping roleItem = item as RoleStartPageMapping;
                if (roleItem != null)
                {
                    if (!userRoles.Value.Contains(roleItem.Role))
                        continue;

                    return item.StartPage;
                }

                // Any other StartPageMapping subclass ends the search with NotSupportedException
                // naming its type.
                throw new NotSupportedException(item.GetType().AssemblyQualifiedName);
            }

            return null;
        }
    }
}

/*
 * Converts a WebMenuItem tree into WebMenuControlItem objects for rendering and keeps only the
 * children whose roles match the user's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.Framework.Web.WebControls;

namespace RentaRel.Identity.Provider.WebControls.Impl.Generators.Web {
    public class MenuItemsMapper {
        /// <summary>
        /// The item passed in is mapped without a role check; only its descendants are filtered,
        /// and a hidden child hides its whole subtree. Url keeps only the path and query, so scheme
        /// and host are dropped.
        /// </summary>
        public static WebMenuControlItem MapToWebMenuControlItem(WebMenuItem aWebMenuItem, IEnumerable<string> aUserRoles) {
            var lItem = new WebMenuControlItem {
                Text = aWebMenuItem.Text,
                Tooltip = aWebMenuItem.Tooltip,
                Url = aWebMenuItem.Url != null ? aWebMenuItem.Url.PathAndQuery : null,
            };

            if (aWebMenuItem.ChildItems != null && aWebMenuItem.ChildItems.Count > 0) {
                foreach (var lChildItem in aWebMenuItem.ChildItems.Where(item => IsInRole(item.Roles, aUserRoles))) {
                    lItem.Items.Add(MapToWebMenuControlItem(lChildItem, aUserRoles));
                }
            }
            return lItem;
        }

        /// <summary>
        /// Returns true when the item has no Roles collection and false when the user has no roles
        /// list. Otherwise it returns true on the first role found in the user's roles, so an empty
        /// Roles collection returns false.
        /// </summary>
        public static bool IsInRole(System.Collections.ObjectModel.Collection<string> aMenuItemRolesColl, IEnumerable<string> aUserRoles) {
            if (aMenuItemRolesColl == null) {
                return true;
            }
            if (aUserRoles == null) {
                return false;
            }
            foreach (var lRoleInformation in aMenuItemRolesColl) {
                if (aUserRoles.Contains(lRoleInformation)) {
                    return true;
                }
            }
            return false;
        }
    }
}

/*
 * Builds and parses item strings of the form "<digits>:unit" or "<digits>:hierarchy", and paths of
 * such items joined by '|', for example "3:hierarchy|7:unit". Every public reader first validates
 * its input with an anchored regex through Check.Require, with a resource message that includes
 * the bad value. Only after that does it extract the id or the kind.
 */
using System;
using System.Text.RegularExpressions;
using RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources;

namespace Hierarchy.ServiceLayer.Utils
{
    public static class TreeUtils
    {
        private const string Unit = "unit";
        private const string Hierarchy = "hierarchy";
        private const char JoinChar = ':';

        /// <summary>
        /// For example, 42 gives "42:unit", and FormatHierarchy(42) gives "42:hierarchy".
        /// </summary>
        public static string FormatUnit(int a_id)
        {
            return String.Concat(a_id, JoinChar, Unit);
        }

        public static string FormatHierarchy(int a_id)
        {
            return String.Concat(a_id, JoinChar, Hierarchy);
        }

        public static int GetId(string a_item)
        {
            Check.Require(ItemFormatIsCorrect(a_item), 
                String.Format(PolishResources.ArgumentFormatFailed, a_item));
            int id;
            // After validation the part before ':' is all digits, so "42:unit" gives 42. -1 is
            // returned only when those digits overflow int, for example "99999999999:unit".
            return int.TryParse(a_item.Split(JoinChar)[0], out id) ? 
                id : -1;
        }

        public static int GetHierarchyId(string a_path)
        {
            Check.Require(ItemsCollectionFormatIsCorrect(a_path),
                String.Format(PolishResources.ArgumentFormatFailed, a_path));
            // Takes the first hierarchy item in the path, so "3:hierarchy|7:unit" gives 3. A valid
            // path with no hierarchy item yields an empty match, which then fails GetId's format
            // check.
            var hierarchyRegex = new Regex(String.Format("([0-9]+{0}({1}))", JoinChar, Hierarchy));
            return GetId(hierarchyRegex.Match(a_path).Value);
        }

        public static bool IsUnit(string a_item)
        {
            Check.Require(ItemFormatIsCorrect(a_item),
                String.Format(PolishResources.ArgumentFormatFailed, a_item));
            // A plain substring test is enough here, because a validated item ends in exactly one
            // of the two kinds.
            return a_item.Contains(Unit);
        }

        public static bool IsHierarchy(string a_item)
        {
            Check.Require(ItemFormatIsCorrect(a_item),
                String.Format(PolishResources.ArgumentFormatFailed, a_item));
            return a_item.Contains(Hierarchy);
        }

        public static bool ContainsHierarchy(string a_itemsStructPath)
        {
            Check.Require(ItemsCollectionFormatIsCorrect(a_itemsStructPath),
                String.Format(PolishResources.ArgumentFormatFailed, a_itemsStructPath));
            // True if any item in the path is a hierarchy.
            return a_itemsStructPath.Contains(Hierarchy);
        }

        public static string GetLastItem(string a_itemsStructPath)
        {
            Check.Require(ItemsCollectionFormatIsCorrect(a_itemsStructPath),
                String.Format(PolishResources.ArgumentFormatFailed, a_itemsStructPath));
            // A path with a single item returns that item unchanged.
            var items = a_itemsStructPath.Split('|');
            return items[items.Length - 1];
        }

        private static bool ItemFormatIsCorrect(string a_argument)
        {
            var regex = new Regex(String.Format("^[0-9]+{0}({1}|{2})$", JoinChar, Unit, Hierarchy));
            return regex.Match(a_argument).Success;
        }

        private static bool ItemsCollectionFormatIsCorrect(string a_argument)
        {
            // Accepts one or more items separated by single '|' characters, with nothing before
            // the first item or after the last.
            var regex = new Regex(String.Format("^([0-9]+{0}({1}|{2})\\|)*([0-9]+{0}({1}|{2}))$", JoinChar, Unit, Hierarchy));
            return regex.Match(a_argument).Success;
        }
    }
}

/*
 * Flattens a sequence of objects into a DataTable by reflection. CreateColumns walks the element
 * type's public properties once to build the columns. FillRow then walks the same properties for
 * each item to set that row's cells. Both recurse into any property whose name is listed as
 * recursive, using that name as a column prefix and dropping it from the list for the deeper
 * level. The two walks must stay in step so that every cell finds its column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;



namespace DataTableConverter
{
    public static class DataTableConverter
    {
        /// <summary>
        /// With no recursive names, each public property of T becomes one column, and an empty
        /// collection yields a table with columns but no rows. Example: T has Id and Account,
        /// Account has Id and Name, and "Account" is recursive; this gives the columns Id,
        /// Account.Id and Account.Name.
        /// </summary>
        public static DataTable ConvertToDataTable<T>(this IEnumerable<T> a_coll, params string[] a_recursiveProperties)
        {
            DataTable dt = new DataTable();
            var propsInfo = typeof(T).GetProperties();
            CreateColumns(dt, propsInfo, string.Empty, a_recursiveProperties);
            foreach (T item in a_coll)
            {
                var row = dt.NewRow();
                FillRow(propsInfo, item, row, string.Empty, a_recursiveProperties);
                dt.Rows.Add(row);
            }
            return dt;
        }

        private static void FillRow<T>(IEnumerable<PropertyInfo> info, T item, DataRow a_row, string a_prefix, params string[] a_recursiveProperties)
        {
            foreach (var prop in info)
            {
                if (Array.IndexOf(a_recursiveProperties, prop.Name) >= 0)
                {
                    //drążymy g³êbiej
                    // Nested columns get only the immediate parent's name as prefix, so deeper
                    // levels must match the names produced by CreateColumns.
                    var nested = prop.GetValue(item, null);
                    // A null nested object sets none of its prefixed cells in this row.
                    if (nested != null)
                        FillRow(prop.PropertyType.GetProperties(), nested, a_row, prop.Name, Array.FindAll(a_recursiveProperties, new Predicate<string>(o => o != prop.Name)));
                }
                else
                {
                    a_row[GetPrefix(a_prefix) + prop.Name] = prop.GetValue(item, null);
                }
            }
        }

        private static void CreateColumns(DataTable dt, IEnumerable<PropertyInfo> info, string a_prefix, params string[] a_recursiveProperties)
        {
            foreach (var prop in info)
            {
                if (Array.IndexOf(a_recursiveProperties, prop.Name) >= 0)
                {
                    //drążymy g³êbiej
                    CreateColumns(dt, prop.PropertyType.GetProperties(), prop.Name, Array.FindAll(a_recursiveProperties, new Predicate<string>(o => o != prop.Name)));
                }
                else
                {
                    dt.Columns.Add(GetPrefix(a_prefix) + prop.Name);
                }
            }
        }

        private static string GetPrefix(string a_prefix)
        {
            return (string.IsNullOrEmpty(a_prefix) ? "" : a_prefix + ".");
        }
    }
}

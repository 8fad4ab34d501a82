/*
 * Builds column definitions for a model type from attributes on its public properties, and
 * converts between full and minimal column lists measured against those attribute defaults.
 * LoadDefaults produces the baseline. MergeWithDefaults fills gaps in a supplied list from it and
 * appends default columns the list lacks. WithoutDefaults drops or thins columns so that only
 * differences from the baseline remain. Both match columns by Name through a dictionary, and
 * ToDictionary throws if two defaults share a name.
 */
namespace RentaRel.archITekt.Sdo.Core.AggregateList
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Reflection;
    using Definition;
    using Attributes;
    using Utils;

    public static class ColumnDefinitionLoader
    {
        /// <summary>
        /// Only properties with a DisplayAttribute become columns, named after the property. A
        /// HiddenAttribute makes the column invisible, and without a WidthAttribute the Width stays
        /// null. Order becomes 0 when the display attribute sets no order. The query is deferred,
        /// so reflection runs again on each enumeration.
        /// </summary>
        public static IEnumerable<ColumnDefinition> LoadDefaults<TModel>()
        {
            return (from prop in typeof(TModel).GetProperties()
                    let display = prop.GetCustomAttribute<DisplayAttribute>()
                    let visible = prop.GetCustomAttribute<HiddenAttribute>() == null
                    let width = prop.GetCustomAttribute<WidthAttribute>()?.ToColumnWidth()
                    where display != null
                    select new { Property = prop, Display = display, Visible = visible, Width = width }
                    into i
                    select new ColumnDefinition(i.Property.Name)
                           {
                               Order = i.Display.GetOrder().GetValueOrDefault(),
                               Width = i.Width,
                               IsVisible = i.Visible
                           });
        }
        /// <summary>
        /// Nothing runs until the result is enumerated. Each supplied value is yielded in input
        /// order, completed from its default if one exists. Defaults whose names never appeared are
        /// then appended in dictionary enumeration order. Example: defaults A, B, C and values [B,
        /// X] yield merged B, then X unchanged, then A and C.
        /// </summary>
        public static IEnumerable<ColumnDefinition> MergeWithDefaults<TModel>(IEnumerable<ColumnDefinition> values)
        {
            Dictionary<string, ColumnDefinition> defaults = LoadDefaults<TModel>().ToDictionary(i => i.Name);
            var presentValues = new HashSet<string>();

            foreach (var value in values)
            {
                var currentDefault = defaults.GetIfPresent(value.Name);
                yield return currentDefault != null ? WithDefaults(value, currentDefault) : value;
                // The name is recorded after the yield, so it is only marked when the consumer
                // asks for the next item; a full enumeration still marks every name before the
                // second loop.
                presentValues.Add(value.Name);
            }

            foreach (var defaultValue in defaults.Values.Where(i => !presentValues.Contains(i.Name)))
            {
                yield return defaultValue;
            }
        }

        /// <summary>
        /// Only the nullable settings (both sort directions, filter and width) fall back to the
        /// default; IsGroup, IsVisible and Order are always taken from the source.
        /// </summary>
        private static ColumnDefinition WithDefaults(ColumnDefinition source, ColumnDefinition defaultValue)
        {
            return new ColumnDefinition(source.Name)
                   {
                       ColumnSortDirection = source.ColumnSortDirection ?? defaultValue.ColumnSortDirection,
                       FilterDefinition = source.FilterDefinition ?? defaultValue.FilterDefinition,
                       GroupSortDirection = source.GroupSortDirection ?? defaultValue.GroupSortDirection,
                       IsGroup = source.IsGroup,
                       IsVisible = source.IsVisible,
                       Name = source.Name,
                       Order = source.Order,
                       Width = source.Width ?? defaultValue.Width,
                   };
        }

        /// <summary>
        /// Columns with no default pass through unchanged, and columns equal to their default are
        /// dropped. Others keep only the values that differ from the default. Defaults missing from
        /// values are not added. Example: default width 100 and saved width 100 with a different
        /// order give a column with Width null and the saved order.
        /// </summary>
        public static IEnumerable<ColumnDefinition> WithoutDefaults<TModel>(IEnumerable<ColumnDefinition> values)
        {
            Dictionary<string, ColumnDefinition> defaults = LoadDefaults<TModel>().ToDictionary(i => i.Name);

            return values.Select(value =>
                                 {
                                     var defaultValue = defaults.GetIfPresent(value.Name);
                                     if (defaultValue == null)
                                     {
                                         return value;
                                     }

                                     if (value.Equals(defaultValue))
                                     {
                                         return null;
                                     }

                                     return WithoutDefaults(value, defaultValue);
                                 })
                         .Where(i => i != null);
        }

        /// <summary>
        /// Each nullable setting becomes null when it equals the default, so a later
        /// MergeWithDefaults restores it; IsGroup, IsVisible and Order are copied unchanged.
        /// </summary>
        private static ColumnDefinition WithoutDefaults(ColumnDefinition source, ColumnDefinition defaultValue)
        {
            return new ColumnDefinition(source.Name)
                   {
                       ColumnSortDirection = NullWhenDefault(source.ColumnSortDirection,
                                                             defaultValue.ColumnSortDirection),
                       FilterDefinition = NullWhenDefault(source.FilterDefinition, defaultValue.FilterDefinition),
                       GroupSortDirection = NullWhenDefault(source.GroupSortDirection,
                                                            defaultValue.GroupSortDirection),
                       IsGroup = source.IsGroup,
                       IsVisible = source.IsVisible,
                       Name = source.Name,
                       Order = source.Order,
                       Width = NullWhenDefault(source.Width, defaultValue.Width),
                   };
        }

        /// <summary>
        /// Separate struct and class overloads are needed, since one generic method cannot return
        /// null for both. The static object.Equals treats two nulls as equal, which also yields
        /// null.
        /// </summary>
        private static T? NullWhenDefault<T>(T? value, T? defaultValue)
            where T : struct
        {
            if (Equals(value, defaultValue))
            {
                return null;
            }

            return value;
        }
        /// <summary>
        /// Reference-type variant; equality goes through object.Equals and so uses the type's own
        /// Equals override.
        /// </summary>
        private static T NullWhenDefault<T>(T value, T defaultValue)
            where T : class
        {
            if (Equals(value, defaultValue))
            {
                return null;
            }

            return value;
        }
    }
}

/*
 * Maps a CLR type name to a display format string and a column type label. Only DateTime and
 * decimal are covered, and GetSettingsFor is the single way to read the static cache.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common;

namespace RentaRel.BusinessPlatform.Lists.Web.CustomControls
{
	public static class ColumnSettings
	{
		/// <summary>
		/// The DateTime format string is built once, when the class is first used, and the same
		/// Settings object is then returned on every lookup.
		/// </summary>
		private static readonly Dictionary<string, Settings> Cache = new Dictionary<string, Settings>
		{
			{typeof(DateTime).FullName, new Settings($"{{0:{CultureTools.GetCorrectDateTimeFormat()}}}", "date")},
			{typeof(decimal).FullName, new Settings("{0:#.00}", "number")}
		};

		public class Settings
		{
			public string Format { get; }
			public string Type { get; }

			internal Settings(string format, string type)
			{
				Format = format;
				Type = type;
			}
		}

		public static Settings GetSettingsFor(string type)
		{
			if (String.IsNullOrEmpty(type))
			{
				return null;
			}

			// Only the text before the first comma is used, so "System.Decimal, mscorlib" finds
			// the decimal entry. An unknown name returns null.
			return Cache.TryGetValue(type.Split(',').First() ?? String.Empty, out var settings) ? settings : null;
		}
	}
}

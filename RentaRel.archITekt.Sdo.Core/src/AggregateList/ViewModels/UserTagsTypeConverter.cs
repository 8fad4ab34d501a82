/*
 * Parses a comma-separated tag string into a value type that a TypeConverter can build from a
 * string and write back to one. The converter passes strings to the UserTagCollection constructor
 * and returns TagsString on the way back, so a round trip keeps the exact original text.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels
{
	[TypeConverter(typeof(UserTagsTypeConverter))]
	public class UserTagCollection : IEquatable<UserTagCollection>
	{
		public string[] Tags { get; }
		public string TagsString { get; }

		/// <summary>
		/// Empty entries are dropped before trimming, so "a, ,b" yields ["a", "", "b"] while "a,,b"
		/// yields ["a", "b"]. TagsString keeps the raw input. A null string throws on Split.
		/// </summary>
		public UserTagCollection(string userTags)
		{
			Tags = userTags.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(s => s.Trim())
				.ToArray();
			TagsString = userTags;
		}

		/// <summary>
		/// Compares the raw text ignoring case. So "A,b" equals "a,B", but "a,b" does not equal "a,
		/// b" even though both yield the same Tags.
		/// </summary>
		public bool Equals(UserTagCollection other)
		{
			return TagsString.Equals(other.TagsString, StringComparison.OrdinalIgnoreCase);
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != GetType()) return false;

			return Equals((UserTagCollection)obj);
		}

		public override int GetHashCode()
		{
			// The hash follows equality: the raw string, ignoring case.
			return TagsString == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(TagsString);
		}

		public override string ToString()
		{
			return TagsString;
		}
	}

	public class UserTagsTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (!(value is string userTags))
				return base.ConvertFrom(context, culture, value);

			return new UserTagCollection(userTags);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType != typeof(string))
				return base.ConvertTo(context, culture, value, destinationType);

			var tags = ((UserTagCollection)value).ToString();
			return tags;
		}
	}
}

/*
 * Converts values to and from the text stored in XML. The serialization half turns enums,
 * DateTime, nullable primitives and strings into text, and the deserialization half parses that
 * text back. Each nullable writer returns an empty string for null, and each nullable reader turns
 * a null or empty string back into null, so a missing value survives the round trip. DateTime is
 * written and read with RoundtripKind on both sides. The methods keep no state and can be called
 * in any order.
 */
using System;
using System.Xml;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
	internal static class XmlConvertExtensions
	{
		#region Serialization
		/// <summary>
		/// Enum ToString gives the member name, a comma-separated name list for a combined flags
		/// value, or the number when no name matches. Enum.Parse in ToEnum accepts all three forms.
		/// </summary>
		internal static string EnumToString<T>(T a_enumValue) where T : struct
		{
			return a_enumValue.ToString();
		}

		/// <summary>
		/// a_enumType is not read. The boxed value's own ToString gives the same text as the
		/// generic version.
		/// </summary>
		internal static string UntypedEnumToString(Type a_enumType, object a_enumValue)
		{
			return a_enumValue.ToString();
		}

		/// <summary>
		/// Null becomes "", which ToNullableEnum reads back as null.
		/// </summary>
		internal static string NullableEnumToString<T>(T? a_enumValue) where T : struct
		{
			if (!a_enumValue.HasValue)
				return string.Empty;
			return a_enumValue.ToString();
		}

		/// <summary>
		/// Same mapping as NullableEnumToString, but for a boxed value: null gives "".
		/// </summary>
		internal static string NullableUntypedEnumToString(Type a_enumType, object a_enumValue)
		{
			if (a_enumValue == null)
				return string.Empty;
			return a_enumValue.ToString();
		}

		/// <summary>
		/// With RoundtripKind, a UTC value gets a trailing "Z", a local value gets its offset, and
		/// an Unspecified value gets no zone suffix.
		/// </summary>
		internal static string ToString(DateTime a_dateTime)
		{
			//BC-517 ustawiamy RoundtripKind, bo zachowuje się tak samo, jak ToString()
			return XmlConvert.ToString(a_dateTime, XmlDateTimeSerializationMode.RoundtripKind);
		}

		/// <summary>
		/// The nullable overloads below all follow one pattern: null gives "", otherwise
		/// XmlConvert's culture-independent text. For example, true gives "true".
		/// </summary>
		internal static string ToString(bool? a_nullableBoolean)
		{
			if(a_nullableBoolean == null)
				return string.Empty;
			return XmlConvert.ToString(a_nullableBoolean.Value);
		}

		internal static string ToString(byte? a_nullableByte)
		{
			if(a_nullableByte == null)
				return string.Empty;
			return XmlConvert.ToString(a_nullableByte.Value);
		}

		internal static string ToString(sbyte? a_nullableSByte)
		{
			if(a_nullableSByte == null)
				return string.Empty;
			return XmlConvert.ToString(a_nullableSByte.Value);
		}

		/// <summary>
		/// A value is written as the single character itself.
		/// </summary>
		internal static string ToString(char? a_nullableChar)
		{
			if(a_nullableChar == null)
				return string.Empty;
            
			return XmlConvert.ToString(a_nullableChar.Value);
		}

		internal static string ToString(short? a_nullableInt16)
		{
			if(a_nullableInt16 == null)
				return string.Empty;
			return XmlConvert.ToString(a_nullableInt16.Value);
		}

		internal static string ToString(ushort? a_nullableUInt16)
		{
			if(a_nullableUInt16 == null)
				return string.Empty;
			return XmlConvert.ToString(a_nullableUInt16.Value);
		}

		internal static string ToString(int? a_nullableInt32)
		{
			if(a_nullableInt32 == null)
				return string.Empty;
			return XmlConvert.ToString(a_nullableInt32.Value);
		}

		internal static string ToString(uint? a_nullableUInt32)
		{
			if(a_nullableUInt32 == null)
				return string.Empty;
			return XmlConvert.ToString(a_nullableUInt32.Value);
		}

		internal static string ToString(long? a_nullableInt64)
		{
			if(a_nullableInt64 == null)
				return string.Empty;
			return XmlConvert.ToString(a_nullableInt64.Value);
		}

		internal static string ToString(ulong? a_nullableUInt64)
		{
			if(a_nullableUInt64 == null)
				return string.Empty;
            
			return XmlConvert.ToString(a_nullableUInt64.Value);
		}

		internal static string ToString(decimal? a_nullableDecimal)
		{
			if(a_nullableDecimal == null)
				return string.Empty;
			return XmlConvert.ToString(a_nullableDecimal.Value);
		}

		/// <summary>
		/// XmlConvert writes infinities as "INF" and "-INF" and not-a-number as "NaN".
		/// ToNullableSingle reads these back.
		/// </summary>
		internal static string ToString(float? a_nullableSingle)
		{
			if(a_nullableSingle == null)
				return string.Empty;
          
			return XmlConvert.ToString(a_nullableSingle.Value);
		}

		/// <summary>
		/// The special values are written as for float: "INF", "-INF" and "NaN".
		/// </summary>
		internal static string ToString(double? a_nullableDouble)
		{
			if(a_nullableDouble == null)
				return string.Empty;

			return XmlConvert.ToString(a_nullableDouble.Value);
		}

		internal static string ToString(Guid? a_nullableGuid)
		{
			if(a_nullableGuid == null)
				return string.Empty;
			return XmlConvert.ToString(a_nullableGuid.Value);
		}

		internal static string ToString(DateTime? a_nullableDateTime)
		{
			if(a_nullableDateTime == null)
				return string.Empty;
			//BC-517 ustawiamy RoundtripKind, bo zachowuje się tak samo, jak ToString()
			return XmlConvert.ToString(a_nullableDateTime.Value, XmlDateTimeSerializationMode.RoundtripKind);
		}

		/// <summary>
		/// Written as an xs:duration, so 90 minutes becomes "PT1H30M".
		/// </summary>
		internal static string ToString(TimeSpan? a_nullableTimeSpan)
		{
			if(a_nullableTimeSpan == null)
				return string.Empty;
			return XmlConvert.ToString(a_nullableTimeSpan.Value);
		}

		/// <summary>
		/// Metoda zwraca wartość z "\n" na System.Environment.NewLine, które jest potrzebne przy deserializacji str-\n/\r
		/// </summary>
		/// <param name="a_stringValue">Seializowana wartość</param>
		/// <returns>String po serializacji</returns>
		internal static string ToString(string a_stringValue)
		{
			// Null passes through as null. When NewLine is "\r\n", "a\nb" becomes "a\r\nb".
			return a_stringValue?.Replace("\n", Environment.NewLine);
		}

		#endregion


		#region Deserialization

		/// <summary>
		/// Enum.Parse is case-sensitive here and throws ArgumentException for an empty string or an
		/// unknown name.
		/// </summary>
		internal static T ToEnum<T>(string a_str) where T : struct
		{
			return (T) Enum.Parse(typeof (T), a_str);
		}

		/// <summary>
		/// Returns the boxed enum value. It throws on unknown or empty text just like ToEnum.
		/// </summary>
		internal static object ToUntypedEnum(Type a_enumType, string a_str)
		{
			return Enum.Parse(a_enumType, a_str);
		}

		/// <summary>
		/// Like the other nullable parsers, an empty string is mapped to null.
		/// </summary>
		internal static T? ToNullableEnum<T>(string a_str) where T : struct
		{
			return string.IsNullOrEmpty(a_str) ? (T?) null : new T?((T) Enum.Parse(typeof (T), a_str));
		}

		/// <summary>
		/// An empty string, which the nullable writer produces for null, is read back as null.
		/// </summary>
		internal static object ToNullableUntypedEnum(Type a_enumType, string a_str)
		{
			return string.IsNullOrEmpty(a_str) ? null : Enum.Parse(a_enumType, a_str);
		}

		/// <summary>
		/// A trailing "Z" yields a Utc kind, an offset yields a Local time converted from that
		/// offset, and no suffix yields Unspecified.
		/// </summary>
		internal static DateTime ToDateTime(string a_str)
		{
			//BC-517 ustawiamy RoundtripKind, bo zachowuje się tak samo, jak ToDateTime()
			return XmlConvert.ToDateTime(a_str, XmlDateTimeSerializationMode.RoundtripKind);
		}

		/// <summary>
		/// XmlConvert.ToBoolean accepts "true", "false", "1" and "0". Any other non-empty text
		/// throws FormatException.
		/// </summary>
		internal static bool? ToNullableBoolean(string a_str)
		{
			return string.IsNullOrEmpty(a_str) ? (bool?) null : XmlConvert.ToBoolean(a_str);
		}

		/// <summary>
		/// Out-of-range text such as "300" throws OverflowException rather than wrapping.
		/// </summary>
		internal static byte? ToNullableByte(string a_str)
		{
			return string.IsNullOrEmpty(a_str) ? (byte?) null : XmlConvert.ToByte(a_str);
		}

		internal static sbyte? ToNullableSByte(string a_str)
		{
			return string.IsNullOrEmpty(a_str) ? (sbyte?) null : XmlConvert.ToSByte(a_str);
		}

		/// <summary>
		/// Non-empty text must be exactly one character; otherwise the call throws.
		/// </summary>
		internal static char? ToNullableChar(string a_str)
		{
			return string.IsNullOrEmpty(a_str) ? (char?) null : XmlConvert.ToChar(a_str);
		}

		internal static short? ToNullableInt16(string a_str)
		{
			return string.IsNullOrEmpty(a_str) ? (short?) null : XmlConvert.ToInt16(a_str);
		}

		internal static ushort? ToNullableUInt16(string a_str)
		{
			return string.IsNullOrEmpty(a_str) ? (ushort?) null : XmlConvert.ToUInt16(a_str);
		}

		internal static int? ToNullableInt32(string a_str)
		{
			return string.IsNullOrEmpty(a_str) ? (int?) null : XmlConvert.ToInt32(a_str);
		}

		internal static uint? ToNullableUInt32(string a_str)
		{
			return string.IsNullOrEmpty(a_str) ? (uint?) null : XmlConvert.ToUInt32(a_str);
		}

		internal static long? ToNullableInt64(string a_str)
		{
			return string.IsNullOrEmpty(a_str) ? (long?) null : XmlConvert.ToInt64(a_str);
		}

		internal static ulong? ToNullableUInt64(string a_str)
		{
			return string.IsNullOrEmpty(a_str) ? (ulong?) null : XmlConvert.ToUInt64(a_str);
		}

		internal static decimal? ToNullableDecimal(string a_str)
		{
			return string.IsNullOrEmpty(a_str) ? (decimal?) null : XmlConvert.ToDecimal(a_str);
		}

		internal static float? ToNullableSingle(string a_str)
		{
			return string.IsNullOrEmpty(a_str) ? (float?) null : XmlConvert.ToSingle(a_str);
		}

		internal static double? ToNullableDouble(string a_str)
		{
			return string.IsNullOrEmpty(a_str) ? (double?) null : XmlConvert.ToDouble(a_str);
		}

		internal static Guid? ToNullableGuid(string a_str)
		{
			return string.IsNullOrEmpty(a_str) ? (Guid?) null : XmlConvert.ToGuid(a_str);
		}

		/// <summary>
		/// Null or empty text gives null. Any other text is parsed exactly as in ToDateTime.
		/// </summary>
		internal static DateTime? ToNullableDateTime(string a_str)
		{
			//BC-517 ustawiamy RoundtripKind, bo zachowuje się tak samo, jak ToDateTime()
			return string.IsNullOrEmpty(a_str) ? (DateTime?) null : XmlConvert.ToDateTime(a_str, XmlDateTimeSerializationMode.RoundtripKind);
		}

		/// <summary>
		/// Parses xs:duration text, so "PT1H30M" reads back as 90 minutes.
		/// </summary>
		internal static TimeSpan? ToNullableTimeSpan(string a_str)
		{
			return string.IsNullOrEmpty(a_str) ? (TimeSpan?) null : XmlConvert.ToTimeSpan(a_str);
		}

		#endregion
	}
}

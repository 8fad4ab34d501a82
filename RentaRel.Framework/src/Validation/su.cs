/*
 * Keeps the older static entry point su working through nested static classes: encoding, format,
 * isempty, math, path, read, str and Versioning. Callers write calls such as
 * su.format.FormatDate(date). Each method or property passes its arguments on to a method in the
 * Format namespace, to SuIsEmpty, SuMath, SuPath or SuVersioning, or to string.IsNullOrEmpty, and
 * returns that result unchanged. A few of them also add a fixed default value. Nothing here holds
 * state, so results, exceptions and handling of null or bad input all come from the target
 * methods. Every forwarding member has an Obsolete attribute, so each call produces a compiler
 * warning, and any use of FieldType is a compile error.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using RentaRel.Framework.Validation.Format;

namespace RentaRel.Framework.Validation
{
	/// <summary>
	/// Static container with no fields. Its top-level methods repeat forwards that also exist in
	/// str, so su.FilterDigits and su.str.FilterDigits reach the same FString method and always
	/// agree.
	/// </summary>
	public static class su
	{
		// String functionality

		[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.FilterDigits(string)")]
		public static string FilterDigits(string a_text)
		{
			// Returns exactly what FString.FilterDigits produces, including its handling of null
			// or empty text; str.FilterDigits below makes the identical call.
			return FString.FilterDigits(a_text);
		}

		/// <summary>
		/// Same call as str.CompareTextVersion, so the sign and size of the int result follow
		/// whatever convention FString.CompareTextVersion uses.
		/// </summary>
		[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.CompareTextVersion(string, string)")]
		public static int CompareTextVersion(string a_firstVersion, string a_secondVersion)
		{
			return FString.CompareTextVersion(a_firstVersion, a_secondVersion);
		}

		/// <summary>
		/// Duplicate of str.CountSubstringOccurance; both reach FString.CountSubstringOccurance
		/// with the text first and the pattern second.
		/// </summary>
		[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.CountSubstringOccurance(string, string)")]
		public static int CountSubstringOccurance(string a_text, string a_pattern)
		{
			return FString.CountSubstringOccurance(a_text, a_pattern);
		}

		/// <summary>
		/// The name lacks "Or" but the target is FilterLettersOrDigitsOrChars, the same one
		/// str.FilterLettersOrDigitsOrChars uses; when no characters are given, the params array
		/// arrives as an empty array, not null.
		/// </summary>
		[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.FilterLettersOrDigitsOrChars(string, params char[])")]
		public static string FilterLettersDigits(string a_text, params char[] a_characters)
		{
			return FString.FilterLettersOrDigitsOrChars(a_text, a_characters);
		}

		// Encoding

		public static class encoding
		{
			/// <summary>
			/// The getter runs on every access and returns whatever FUtility.Win1250 returns; no
			/// field here keeps its own reference.
			/// </summary>
			[Obsolete("Należy używać własności RentaRel.Framework.Validation.Format.FUtility.Win1250")]
			public static Encoding Win1250
			{
				get
				{
					return FUtility.Win1250;
				}
			}

			/// <summary>
			/// Like Win1250 above, each read forwards to FUtility.ISO8859_2; the instance and its
			/// identity across reads are decided there.
			/// </summary>
			[Obsolete("Należy używać własności RentaRel.Framework.Validation.Format.FUtility.ISO8859_2")]
			public static Encoding ISO8859_2
			{
				get
				{
					return FUtility.ISO8859_2;
				}
			}
		}

		// Format

		public static class format
		{
			// Format Base

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FBool.FormatBool(bool)")]
			public static string FormatBool(bool a_value)
			{
				// This one-argument form leaves the output text for true and false to FBool; the
				// overload below lets the caller supply both strings.
				return FBool.FormatBool(a_value);
			}

			/// <summary>
			/// a_trueValue and a_falseValue are forwarded in that order, so passing them swapped
			/// inverts the text the caller gets back.
			/// </summary>
			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FBool.FormatBool(bool)")]
			public static string FormatBool(bool a_value, string a_trueValue, string a_falseValue)
			{
				return FBool.FormatBool(a_value, a_trueValue, a_falseValue);
			}

			// FormatDateTime

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDateTime.FormatDate(DateTime)")]
			public static string FormatDate(DateTime a_dateTime)
			{
				// The date and time formatters come in pairs that differ only by an extra
				// a_blankValue string, which the longer form passes to FDateTime unchanged.
				return FDateTime.FormatDate(a_dateTime);
			}

			/// <summary>
			/// a_blankValue is handed over as is; when FDateTime uses it and what it replaces is
			/// decided entirely inside FDateTime.FormatDate.
			/// </summary>
			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDateTime.FormatDate(DateTime, string)")]
			public static string FormatDate(DateTime a_dateTime, string a_blankValue)
			{
				return FDateTime.FormatDate(a_dateTime, a_blankValue);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDateTime.FormatTime(DateTime)")]
			public static string FormatTime(DateTime a_dateTime)
			{
				// Time-only counterpart of FormatDate; the DateTime is passed whole, and FDateTime
				// chooses which parts it prints.
				return FDateTime.FormatTime(a_dateTime);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDateTime.FormatTime(DateTime, string)")]
			public static string FormatTime(DateTime a_dateTime, string a_blankValue)
			{
				return FDateTime.FormatTime(a_dateTime, a_blankValue);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDateTime.FormatDateMMDD(DateTime)")]
			public static string FormatDateMMDD(DateTime a_dateTime)
			{
				// Forwards to the FDateTime method of the same name; this name and the FDateTime
				// name name the same pattern, so no mapping happens here.
				return FDateTime.FormatDateMMDD(a_dateTime);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDateTime.FormatDateMMDD(DateTime, string)")]
			public static string FormatDateMMDD(DateTime a_dateTime, string a_blankValue)
			{
				return FDateTime.FormatDateMMDD(a_dateTime, a_blankValue);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDateTime.FormatDateDMonth(DateTime)")]
			public static string FormatDateDMonth(DateTime a_dateTime)
			{
				// FormatDateDMonth and FormatDateDMonthAndYear below both forward by identical
				// name, each with and without the a_blankValue text.
				return FDateTime.FormatDateDMonth(a_dateTime);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDateTime.FormatDateDMonth(DateTime, string)")]
			public static string FormatDateDMonth(DateTime a_dateTime, string a_blankValue)
			{
				return FDateTime.FormatDateDMonth(a_dateTime, a_blankValue);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDateTime.FormatDateDMonthAndYear(DateTime)")]
			public static string FormatDateDMonthAndYear(DateTime a_dateTime)
			{
				return FDateTime.FormatDateDMonthAndYear(a_dateTime);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDateTime.FormatDateDMonthAndYear(DateTime, string)")]
			public static string FormatDateDMonthAndYear(DateTime a_dateTime, string a_blankValue)
			{
				return FDateTime.FormatDateDMonthAndYear(a_dateTime, a_blankValue);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDateTime.FormatDateTime(DateTime)")]
			public static string FormatDateTime(DateTime a_dateTime)
			{
				// Combined date-and-time variant; like the others it is a single call with no
				// checks on the DateTime here.
				return FDateTime.FormatDateTime(a_dateTime);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDateTime.FormatDateTime(DateTime, string)")]
			public static string FormatDateTime(DateTime a_dateTime, string a_blankValue)
			{
				return FDateTime.FormatDateTime(a_dateTime, a_blankValue);
			}

			// StringFormatting

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.FormatString(DateTime)")]
			public static string FormatString(string a_text)
			{
				// The parameter is a string and is forwarded to FString.FormatString, which also
				// decides what a null or empty a_text yields.
				return FString.FormatString(a_text);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.FormatString(DateTime, string)")]
			public static string FormatString(string a_text, string a_blankValue)
			{
				return FString.FormatString(a_text, a_blankValue);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.FormatStringBR(DateTime)")]
			public static string FormatStringBR(string a_text)
			{
				// Forwards to FString.FormatStringBR; the with-blank overload below adds
				// a_blankValue as its second argument.
				return FString.FormatStringBR(a_text);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.FormatStringBR(DateTime, string)")]
			public static string FormatStringBR(string a_text, string a_blankValue)
			{
				return FString.FormatStringBR(a_text, a_blankValue);
			}

			// FormatDecimal

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDecimal.FormatDecimal(decimal)")]
			public static string FormatDecimal(decimal a_value)
			{
				// FormatDecimal pair: decimal value alone, or with a_blankValue forwarded as the
				// second argument to FDecimal.
				return FDecimal.FormatDecimal(a_value);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDecimal.FormatDecimal(decimal, string)")]
			public static string FormatDecimal(decimal a_value, string a_blankValue)
			{
				return FDecimal.FormatDecimal(a_value, a_blankValue);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDecimal.FormatNumberWithSpaces(decimal)")]
			public static string FormatNumberWithSpaces(decimal a_value)
			{
				// The second overload of FormatNumberWithSpaces takes an int a_digits, not a blank
				// string like its neighbours, so a call with a string literal does not bind to it.
				return FDecimal.FormatNumberWithSpaces(a_value);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDecimal.FormatNumberWithSpaces(decimal, string)")]
			public static string FormatNumberWithSpaces(decimal a_value, int a_digits)
			{
				return FDecimal.FormatNumberWithSpaces(a_value, a_digits);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDecimal.FormatNumberWithSpacesOrBlank(decimal)")]
			public static string FormatNumberWithSpacesOrBlank(decimal a_value)
			{
				// The OrBlank variants mirror the two FormatNumberWithSpaces overloads, with the
				// same decimal plus optional int a_digits, and reach FDecimal's OrBlank methods.
				return FDecimal.FormatNumberWithSpacesOrBlank(a_value);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDecimal.FormatNumberWithSpacesOrBlank(decimal, int)")]
			public static string FormatNumberWithSpacesOrBlank(decimal a_value, int a_digits)
			{
				return FDecimal.FormatNumberWithSpacesOrBlank(a_value, a_digits);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDecimal.FormatCurrency(decimal, bool)")]
			public static string FormatCurrency(decimal a_value, bool a_withDigits)
			{
				// Only a_withDigits is forwarded here, so grouping follows whatever FDecimal's
				// two-argument FormatCurrency does.
				return FDecimal.FormatCurrency(a_value, a_withDigits);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDecimal.FormatCurrency(decimal, bool, bool)")]
			public static string FormatCurrency(decimal a_value, bool a_withDigits, bool a_groups)
			{
				// The third bool a_groups keeps its position in the forward, matching
				// FDecimal.FormatCurrency(decimal, bool, bool) argument for argument.
				return FDecimal.FormatCurrency(a_value, a_withDigits, a_groups);
			}

			// FormatGuid

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FGuid.FormatGuid(Guid)")]
			public static string FormatGuid(Guid a_value)
			{
				// Guid is a value type, so this overload never receives null; whatever counts as
				// blank is FGuid's decision.
				return FGuid.FormatGuid(a_value);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FGuid.FormatGuid(Guid, string)")]
			public static string FormatGuid(Guid a_value, string a_blankValue)
			{
				return FGuid.FormatGuid(a_value, a_blankValue);
			}

			// FormatInt

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FInt.FormatInt(int)")]
			public static string FormatInt(int a_value)
			{
				// FInt pair: the int alone, or with a_blankValue passed on as the second argument.
				return FInt.FormatInt(a_value);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FInt.FormatInt(int, string)")]
			public static string FormatInt(int a_value, string a_blankValue)
			{
				return FInt.FormatInt(a_value, a_blankValue);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FInt.FormatRomanNumber(int)")]
			public static string FormatRomanNumber(int a_value)
			{
				// The int goes unchanged to FInt.FormatRomanNumber, which decides what zero or
				// negative values produce.
				return FInt.FormatRomanNumber(a_value);
			}

			// FormatUtility

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FUtility.FormatNrb(string)")]
			public static string FormatNrb(string a_nrb)
			{
				// The account-number string is forwarded unvalidated; any length or digit checks
				// belong to FUtility.FormatNrb.
				return FUtility.FormatNrb(a_nrb);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FUtility.FormatFileSize(long)")]
			public static string FormatFileSize(long a_fileSize)
			{
				// Takes a long so byte counts above int range pass through without narrowing
				// before FUtility formats them.
				return FUtility.FormatFileSize(a_fileSize);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FUtility.ReformLogs(IEnumerable<string>, string)")]
			public static IEnumerable<string> ReformLogs(IEnumerable<string> a_logs, string a_uponSign)
			{
				// Returns FUtility's sequence object itself; whether it is built before returning
				// or while being enumerated is up to FUtility.ReformLogs.
				return FUtility.ReformLogs(a_logs, a_uponSign);
			}

			/// <summary>
			/// The true flag turns any reference to FieldType into a compile error (CS0619) rather
			/// than a warning, so this empty class and its do-nothing constructor only reserve the
			/// name.
			/// </summary>
			[Obsolete("Funkcjonalność przeniesiona do biblioteki DataAccessLayer", true)]
			public class FieldType
			{
				public FieldType()
				{
				}
			}
		}

		// isempty

		public static class isempty
		{
			[Obsolete("Należy używać funkcji System.String.IsNullOrEmpty(string)")]
			public static bool IsEmpty(string a_value)
			{
				// Calls the framework directly: true for null and "", false for any other string,
				// including whitespace-only text such as " ".
				return string.IsNullOrEmpty(a_value);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.SuIsEmpty.IsEmpty(DateTime)")]
			public static bool IsEmpty(DateTime a_value)
			{
				// DateTime is a value type, so null never reaches this overload; which dates count
				// as empty is defined in SuIsEmpty.
				return SuIsEmpty.IsEmpty(a_value);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.SuIsEmpty.IsEmpty(ICollection)")]
			public static bool IsEmpty(ICollection a_value)
			{
				// A bare null literal matches both this overload and the string one, with no
				// better conversion between them, so IsEmpty(null) needs a cast to compile.
				return SuIsEmpty.IsEmpty(a_value);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.SuIsEmpty.IsEmpty(Guid)")]
			public static bool IsEmpty(Guid a_value)
			{
				// Guid overload; a value type like the DateTime one, with the emptiness test left
				// to SuIsEmpty.
				return SuIsEmpty.IsEmpty(a_value);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.SuIsEmpty.IsNull(object)")]
			public static bool IsNull(Object a_value)
			{
				// The parameter is object, so value-type arguments are boxed first and the boxed
				// reference is what SuIsEmpty.IsNull receives.
				return SuIsEmpty.IsNull(a_value);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.SuIsEmpty.IsDBNull(object)")]
			public static bool IsDBNull(Object a_value)
			{
				// Forwards to SuIsEmpty.IsDbNull, spelled with a lower-case b there, although this
				// wrapper keeps IsDBNull.
				return SuIsEmpty.IsDbNull(a_value);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.SuIsEmpty.IsBlank(string)")]
			public static bool IsBlank(string a_value)
			{
				// Unlike IsEmpty(string), which uses string.IsNullOrEmpty, this goes to
				// SuIsEmpty.IsBlank, so its result for whitespace-only text comes from SuIsEmpty.
				return SuIsEmpty.IsBlank(a_value);
			}
		}

		// math

		public static class math
		{
			[Obsolete("Należy używać własności RentaRel.Framework.Validation.SuMath.Random")]
			public static Random Random
			{
				get
				{
					// Nothing here constructs a Random; each read returns whatever SuMath.Random
					// holds, so any sharing between callers is settled in SuMath.
					return SuMath.Random;
				}
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.ContainsOnlyNumbers(string)")]
			public static bool IsNumeric(string a_str)
			{
				// IsNumeric maps to FString.ContainsOnlyNumbers, a different method from the
				// ContainsOnlyDigits that str.ContainsOnlyDigits calls.
				return FString.ContainsOnlyNumbers(a_str);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FInt.ReadInt(string, int)")]
			public static int atoi(string a_str)
			{
				// Passes int.MinValue as the default argument of FInt.ReadInt, the same as
				// read.ReadInt(text, int.MinValue); a caller that checks for a marker value must
				// compare with int.MinValue.
				return FInt.ReadInt(a_str, int.MinValue);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDecimal.ReadDecimal(string, decimal)")]
			public static decimal atod(string a_str)
			{
				// atod, atodPL, atodPLOK and read.ReadDecimalOK all make this identical call with
				// decimal.MinValue, so the PL and OK suffixes change nothing.
				return FDecimal.ReadDecimal(a_str, decimal.MinValue);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDecimal.ReadDecimal(string, decimal)")]
			public static decimal atodPL(string a_str)
			{
				// Same call as atod above, so the text is read by FDecimal.ReadDecimal with no
				// separate handling for Polish text.
				return FDecimal.ReadDecimal(a_str, decimal.MinValue);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.SuMath.IntPow(int, int)")]
			public static int IntPow(int a_base, int a_exp)
			{
				// Both ints go straight to SuMath.IntPow, which determines the result for negative
				// exponents and for values beyond int range.
				return SuMath.IntPow(a_base, a_exp);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.SuMath.Round(decimal, int)")]
			public static decimal RoundOK(decimal a_value, int a_precision)
			{
				// RoundOK maps to SuMath.Round, with a_precision forwarded as the second argument;
				// the rounding mode is whatever SuMath.Round applies.
				return SuMath.Round(a_value, a_precision);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDecimal.ReadDecimal(string, decimal)")]
			public static decimal atodPLOK(string a_str)
			{
				// Third copy of the atod call; it shares the same decimal.MinValue default.
				return FDecimal.ReadDecimal(a_str, decimal.MinValue);
			}
		}

		// path

		public static class path
		{
			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.SuPath.GetFullPath(string)")]
			public static string GetFullPath(string a_path)
			{
				// The path string goes unchanged to SuPath.GetFullPath, which handles relative
				// input and any errors.
				return SuPath.GetFullPath(a_path);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.SuPath.Combine(string[])")]
			public static string Combine(params string[] a_pathParts)
			{
				// Because of params, a call with no parts passes an empty array, and a call with
				// one string[] passes that array itself rather than wrapping it.
				return SuPath.Combine(a_pathParts);
			}
		}

		// read

		public static class read
		{
			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FBool.ReadBool(object)")]
			public static bool ReadBool(object a_value)
			{
				// One-argument ReadBool; the fallback for input that is not a boolean is whatever
				// FBool.ReadBool(object) uses.
				return FBool.ReadBool(a_value);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FBool.ReadBool(object, bool)")]
			public static bool ReadBool(object a_value, bool a_default)
			{
				// a_default is forwarded as given, so the caller chooses what FBool falls back to.
				return FBool.ReadBool(a_value, a_default);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDecimal.ReadDecimal(string, decimal)")]
			public static decimal ReadDecimalOK(string a_number)
			{
				// Fixed decimal.MinValue default, identical to math.atod; use ReadDecimal below to
				// choose the default.
				return FDecimal.ReadDecimal(a_number, decimal.MinValue);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDecimal.ReadDecimal(string, decimal)")]
			public static decimal ReadDecimal(string a_number, decimal a_default)
			{
				// A string argument, including a null literal, binds to this overload rather than
				// the object one, because string converts to object and is the more specific
				// match.
				return FDecimal.ReadDecimal(a_number, a_default);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDecimal.ReadDecimal(object, decimal)")]
			public static decimal ReadDecimal(object a_input, decimal a_default)
			{
				// Reached by any argument that is not typed as string, such as a boxed decimal or
				// DBNull.Value, and forwarded to FDecimal's object overload.
				return FDecimal.ReadDecimal(a_input, a_default);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.ReadString(object, bool)")]
			public static string ReadString(object a_value, bool a_trim)
			{
				// a_trim is passed along; whether trimming happens, and what null or DBNull input
				// becomes, is FString.ReadString's choice.
				return FString.ReadString(a_value, a_trim);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FGuid.ReadGuid(object)")]
			public static Guid ReadGuid(object a_value)
			{
				// Object overload; used for any argument not statically typed as byte[].
				return FGuid.ReadGuid(a_value);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FGuid.ReadGuid(byte[])")]
			public static Guid ReadGuid(byte[] a_array)
			{
				// A byte[] argument, and also a null literal, binds here because byte[] is more
				// specific than object.
				return FGuid.ReadGuid(a_array);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDateTime.ReadDtmYYYYMMDD(string, char)")]
			public static DateTime ReadDtmYYYYMMDD(string a_date, char a_separator)
			{
				// Takes an explicit separator char; the overload without one further down leaves
				// the separator to FDateTime.
				return FDateTime.ReadDtmYYYYMMDD(a_date, a_separator);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDateTime.TryReadDtmYYYYMMDD(string, char, out DateTime)")]
			public static bool TryReadDtmYYYYMMDD(string a_date, char a_separator, out DateTime a_dateTime)
			{
				// The out variable is passed straight through, so the caller's variable is
				// assigned by FDateTime.TryReadDtmYYYYMMDD itself.
				return FDateTime.TryReadDtmYYYYMMDD(a_date, a_separator, out a_dateTime);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDateTime.ReadDtmYYYYMMDD(string)")]
			public static DateTime ReadDtmYYYYMMDD(string a_date)
			{
				// Separator-less form forwarded to FDateTime's one-argument ReadDtmYYYYMMDD.
				return FDateTime.ReadDtmYYYYMMDD(a_date);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDateTime.TryReadDtmYYYYMMDD(string, char, out DateTime)")]
			public static bool TryReadDtmYYYYMMDD(string a_date, out DateTime a_dateTime)
			{
				// Calls FDateTime's two-argument TryReadDtmYYYYMMDD, the form without a separator;
				// the bool result and out value come from there.
				return FDateTime.TryReadDtmYYYYMMDD(a_date, out a_dateTime);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDateTime.ReadDtmYYMMDD(string)")]
			public static DateTime ReadDtmYYMMDD(string a_date)
			{
				// Two-digit-year reader; how the century is chosen is decided in
				// FDateTime.ReadDtmYYMMDD.
				return FDateTime.ReadDtmYYMMDD(a_date);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDateTime.TryReadDtmYYMMDD(string, out DateTime)")]
			public static bool TryReadYYMMDD(string a_date, out DateTime a_dateTime)
			{
				// The wrapper name omits Dtm but the target is FDateTime.TryReadDtmYYMMDD, with
				// the out variable passed through.
				return FDateTime.TryReadDtmYYMMDD(a_date, out a_dateTime);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FInt.ReadInt(string, int)")]
			public static int ReadInt(string a_number, int a_default)
			{
				// As with ReadDecimal, a string argument or a null literal picks this overload
				// over the object one.
				return FInt.ReadInt(a_number, a_default);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FInt.ReadInt(object, int)")]
			public static int ReadInt(object a_input, int a_default)
			{
				// Object overload for non-string inputs; a_default is forwarded unchanged to
				// FInt.ReadInt(object, int).
				return FInt.ReadInt(a_input, a_default);
			}
		}

		// str

		public static class str
		{
			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.ContainsOnlyDigits(string)")]
			public static bool ContainsOnlyDigits(string a_text)
			{
				// ContainsOnlyDigits, ContainsOnlyLetters and ContainsOnlyLettersOrDigits each
				// forward to the FString method of the same name.
				return FString.ContainsOnlyDigits(a_text);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.ContainsOnlyLetters(string)")]
			public static bool ContainsOnlyLetters(string a_text)
			{
				return FString.ContainsOnlyLetters(a_text);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.ContainsOnlyLettersOrDigits(string)")]
			public static bool ContainsOnlyLettersOrDigits(string a_text)
			{
				return FString.ContainsOnlyLettersOrDigits(a_text);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.ContainsOnlyAlphaNumeric(string, bool)")]
			public static bool ContainsOnlyAlphaNumeric(string a_text, bool a_acceptOnlyUpperCase)
			{
				// a_acceptOnlyUpperCase is forwarded as the second argument; the case rule is
				// applied inside FString.
				return FString.ContainsOnlyAlphaNumeric(a_text, a_acceptOnlyUpperCase);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.ConvertPL(string)")]
			public static string ConvertPL(string a_text)
			{
				// The wrapper is named ConvertPL but calls FString.ConvertPl, with a lower-case l.
				return FString.ConvertPl(a_text);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.ConvertPlRtf(string)")]
			public static string ConvertPlRtf(string a_text)
			{
				// ConvertPlRtf and ConvertRtfPl below call two separate FString methods of
				// matching names; neither wrapper checks its input.
				return FString.ConvertPlRtf(a_text);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.ConvertRtfPl(string)")]
			public static string ConvertRtfPl(string a_text)
			{
				return FString.ConvertRtfPl(a_text);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.FilterString(string, Func<char, bool>)")]
			public static string FilterString(string a_text, Func<char, bool> a_func)
			{
				// The predicate is forwarded without being called here; FString.FilterString
				// decides which characters it is applied to.
				return FString.FilterString(a_text, a_func);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.RemoveChars(string, params char[])")]
			public static string RemoveChars(string a_text, params char[] a_characters)
			{
				// The Remove and Filter methods from here on come in pairs with identical
				// parameters, and each forwards to the FString method of exactly the same name.
				return FString.RemoveChars(a_text, a_characters);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.FilterChars(string, params char[])")]
			public static string FilterChars(string a_text, params char[] a_characters)
			{
				return FString.FilterChars(a_text, a_characters);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.RemoveDigits(string)")]
			public static string RemoveDigits(string a_text)
			{
				return FString.RemoveDigits(a_text);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.FilterDigits(string)")]
			public static string FilterDigits(string a_text)
			{
				// Identical to the top-level su.FilterDigits.
				return FString.FilterDigits(a_text);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.RemoveLetters(string)")]
			public static string RemoveLetters(string a_text)
			{
				return FString.RemoveLetters(a_text);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.FilterLetters(string)")]
			public static string FilterLetters(string a_text)
			{
				return FString.FilterLetters(a_text);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.RemoveLettersAndDigits(string)")]
			public static string RemoveLettersAndDigits(string a_text)
			{
				return FString.RemoveLettersAndDigits(a_text);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.FilterLettersOrDigits(string)")]
			public static string FilterLettersOrDigits(string a_text)
			{
				return FString.FilterLettersOrDigits(a_text);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.RemoveLettersAndChars(string, params char[])")]
			public static string RemoveLettersAndChars(string a_text, params char[] a_characters)
			{
				return FString.RemoveLettersAndChars(a_text, a_characters);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.FilterLettersOrChars(string, params char[])")]
			public static string FilterLettersOrChars(string a_text, params char[] a_characters)
			{
				return FString.FilterLettersOrChars(a_text, a_characters);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.RemoveDigitsAndChars(string, params char[])")]
			public static string RemoveDigitsAndChars(string a_text, params char[] a_characters)
			{
				return FString.RemoveDigitsAndChars(a_text, a_characters);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.FilterDigitsOrChars(string, params char[])")]
			public static string FilterDigitsOrChars(string a_text, params char[] a_characters)
			{
				return FString.FilterDigitsOrChars(a_text, a_characters);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.RemoveLettersAndDigitsAndChars(string, params char[])")]
			public static string RemoveLettersAndDigitsAndChars(string a_text, params char[] a_characters)
			{
				return FString.RemoveLettersAndDigitsAndChars(a_text, a_characters);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.FilterLettersOrDigitsOrChars(string, params char[])")]
			public static string FilterLettersOrDigitsOrChars(string a_text, params char[] a_characters)
			{
				// Also reached through the top-level su.FilterLettersDigits, which makes this same
				// call.
				return FString.FilterLettersOrDigitsOrChars(a_text, a_characters);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.TrimStart(string, string)")]
			public static string TrimStart(string a_text, string a_trimText)
			{
				// Takes a whole string to strip, unlike System.String.TrimStart, which takes
				// individual characters; the matching is done by FString.
				return FString.TrimStart(a_text, a_trimText);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.TrimEnd(string, string)")]
			public static string TrimEnd(string a_text, string a_trimText)
			{
				// String counterpart of TrimStart for the end of the text, forwarded to
				// FString.TrimEnd.
				return FString.TrimEnd(a_text, a_trimText);
			}

			[Obsolete("Należy używać funkcji System.String.IsNullOrEmpty(string)")]
			public static bool IsNullOrEmpty(string a_text)
			{
				// Same direct framework call as isempty.IsEmpty(string): true only for null or "".
				return string.IsNullOrEmpty(a_text);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.Split(string, string)")]
			public static string[] Split(string a_text, string a_delim)
			{
				// The delimiter is a string, not a char; how empty parts are treated is decided by
				// FString.Split.
				return FString.Split(a_text, a_delim);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.CountSubstringOccurance(string, string)")]
			public static int CountSubstringOccurance(string a_text, string a_pattern)
			{
				return FString.CountSubstringOccurance(a_text, a_pattern);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.ReplaceOnce(string, string, string)")]
			public static string ReplaceOnce(string a_text, string a_pattern, string a_value)
			{
				// Text, pattern and replacement are forwarded in that order to
				// FString.ReplaceOnce.
				return FString.ReplaceOnce(a_text, a_pattern, a_value);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.TransliterateString(string, IDictionary<string, string>)")]
			public static string TransliterateString(string a_text, IDictionary<string, string> a_dictionary)
			{
				// The dictionary is passed by reference to FString.TransliterateString; nothing
				// here copies or checks it.
				return FString.TransliterateString(a_text, a_dictionary);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.ReadWord(string, string, params char[])")]
			public static string ReadWord(string a_text, int a_startIndex, params char[] a_characters)
			{
				// a_startIndex is an int position into a_text, and a_characters arrives as an
				// empty array when none are given.
				return FString.ReadWord(a_text, a_startIndex, a_characters);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.SafeSubstring(string, int, int)")]
			public static string SafeSubstring(string a_text, int a_startIndex, int a_length)
			{
				return FString.SafeSubstring(a_text, a_startIndex, a_length);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.ToString(object)")]
			public static string ToString(object a_value)
			{
				// A static method with one parameter, so it neither overrides nor hides
				// object.ToString(), which takes none.
				return FString.ToString(a_value);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.RemovePassword(string)")]
			public static string RemovePassword(string a_input)
			{
				return FString.RemovePassword(a_input);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.CompareTextVersion(string, string)")]
			public static int CompareTextVersion(string a_firstVersion, string a_secondVersion)
			{
				return FString.CompareTextVersion(a_firstVersion, a_secondVersion);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.DivideLongLine(string, int)")]
			public static string DivideLongLine(string a_textLine, int a_maxLineLength)
			{
				// DivideLongLine handles one line and DivideLongLines below handles whole text;
				// both pass a_maxLineLength unchanged.
				return FString.DivideLongLine(a_textLine, a_maxLineLength);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.DivideLongLines(string, int)")]
			public static string DivideLongLines(string a_text, int a_maxLineLength)
			{
				return FString.DivideLongLines(a_text, a_maxLineLength);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.GetNameFromIdentifier(string, bool)")]
			public static string GetNameFromIdentifier(string a_idetificatorName, bool a_cutPrefix)
			{
				// a_cutPrefix is forwarded as the second argument to
				// FString.GetNameFromIdentifier.
				return FString.GetNameFromIdentifier(a_idetificatorName, a_cutPrefix);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FCollection.Join<T>(IEnumerable<T>, string)")]
			public static string Join<T>(IEnumerable<T> a_collection, string a_separator)
			{
				// For a typed sequence such as List<int>, type inference makes this generic
				// overload a better match than Join(IEnumerable).
				return FCollection.Join<T>(a_collection, a_separator);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FCollection.Join(IEnumerable, string)")]
			public static string Join(IEnumerable a_collection, string a_separator)
			{
				// Non-generic overload, used for sequences that are only typed as IEnumerable.
				return FCollection.Join(a_collection, a_separator);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDictionary.ConvertToDictionary(string)")]
			public static IDictionary<string, string> ConvertToDictionary(string a_entries)
			{
				// No separators given; FDictionary's one-argument ConvertToDictionary chooses
				// them.
				return FDictionary.ConvertToDictionary(a_entries);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDictionary.ConvertToDictionary(string, char, char)")]
			public static IDictionary<string, string> ConvertToDictionary(string a_entries, char a_outerSpliter, char a_innerSpliter)
			{
				// char separators; a call with string literals such as ";" binds to the string
				// overload below instead.
				return FDictionary.ConvertToDictionary(a_entries, a_outerSpliter, a_innerSpliter);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDictionary.ConvertToDictionary(string, string, string)")]
			public static IDictionary<string, string> ConvertToDictionary(string a_entries, string a_outerSpliter, string a_innerSpliter)
			{
				return FDictionary.ConvertToDictionary(a_entries, a_outerSpliter, a_innerSpliter);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDictionary.ConvertToString(IDictionary<TKey, TVal>)")]
			public static string ConvertToString<TKey, TVal>(IDictionary<TKey, TVal> a_entries)
			{
				// The explicit <TKey, TVal> keeps the call on FDictionary's generic overload
				// rather than its IDictionary one.
				return FDictionary.ConvertToString<TKey, TVal>(a_entries);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDictionary.ConvertToString(IDictionary)")]
			public static string ConvertToString(IDictionary a_entries)
			{
				// For non-generic dictionaries such as Hashtable; separators are left to
				// FDictionary.
				return FDictionary.ConvertToString(a_entries);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDictionary.ConvertToString(IDictionary<TKey, TVal>, char, char)")]
			public static string ConvertToString<TKey, TVal>(IDictionary<TKey, TVal> a_entries, char a_outerSpliter, char a_innerSpliter)
			{
				// The outer and inner char separators keep their order in the forward to
				// FDictionary.
				return FDictionary.ConvertToString<TKey, TVal>(a_entries, a_outerSpliter, a_innerSpliter);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDictionary.ConvertToString(IDictionary, char, char)")]
			public static string ConvertToString(IDictionary a_entries, char a_outerSpliter, char a_innerSpliter)
			{
				return FDictionary.ConvertToString(a_entries, a_outerSpliter, a_innerSpliter);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDictionary.ConvertToString(IDictionary<TKey, TVal>, string, string)")]
			public static string ConvertToString<TKey, TVal>(IDictionary<TKey, TVal> a_entries, string a_outerSpliter, string a_innerSpliter)
			{
				// String-separator versions of ConvertToString, generic here and non-generic
				// below.
				return FDictionary.ConvertToString<TKey, TVal>(a_entries, a_outerSpliter, a_innerSpliter);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FDictionary.ConvertToString(IDictionary, string, string)")]
			public static string ConvertToString(IDictionary a_entries, string a_outerSpliter, string a_innerSpliter)
			{
				return FDictionary.ConvertToString(a_entries, a_outerSpliter, a_innerSpliter);
			}
		}

		// Versioning

		public static class Versioning
		{
			[Obsolete("Należy używać własności RentaRel.Framework.Validation.SuVersioning.LoadedAssembliesReport")]
			public static string LoadedAssembliesReport
			{
				get
				{
					// The getter calls SuVersioning on every read; nothing is kept here between
					// reads.
					return SuVersioning.LoadedAssembliesReport;
				}
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.SuVersioning.GetBuildDateTime(Assembly)")]
			public static DateTime GetBuildDateTime(System.Reflection.Assembly a_assembly)
			{
				// The Assembly type is written fully qualified because this file has no using
				// directive for System.Reflection.
				return SuVersioning.GetBuildDateTime(a_assembly);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.SuVersioning.GetBuildDateTimeString(Assembly)")]
			public static string GetBuildDateTimeString(System.Reflection.Assembly a_assembly)
			{
				return SuVersioning.GetBuildDateTimeString(a_assembly);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.SuVersioning.GetBuildDateTime6Chars(Assembly)")]
			public static string GetBuildDateTime6Chars(System.Reflection.Assembly a_assembly)
			{
				// The string form of the build time, like GetBuildDateTimeString above, comes from
				// SuVersioning.
				return SuVersioning.GetBuildDateTime6Chars(a_assembly);
			}

			[Obsolete("Należy używać funkcji RentaRel.Framework.Validation.SuVersioning.CreateAssembliesReport(Assembly[])")]
			public static string CreateAssembliesReport(System.Reflection.Assembly[] a_assemblies)
			{
				// The array is passed on unchanged; how null or empty arrays are handled is up to
				// SuVersioning.CreateAssembliesReport.
				return SuVersioning.CreateAssembliesReport(a_assemblies);
			}
		}
	}
}

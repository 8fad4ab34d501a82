/*
 * Guard helpers that check an argument and throw a standard .NET exception when it breaks a rule:
 * null or empty, wrong array rank, wrong or incompatible runtime type, undefined enum value, or a
 * value outside a numeric range. The generic If and IfNull methods build a caller-chosen exception
 * type by reflection from the constructor arguments given. The other checks throw fixed
 * ArgumentException-family types with formatted messages. Most checks come in pairs where the
 * shorter overload passes a null name to the one taking a_name, and each numeric group funnels
 * into one private Core method that boxes the values and compares them through IComparable. Every
 * method is marked DebuggerHidden, so the debugger does not step into them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;

namespace RentaRel.Framework.Exceptions
{
   public static class Throw
   {
      /// <summary>
      /// Extension form: a_value only serves as the receiver and is never inspected, so it may be
      /// null. Only a_valueToCheck is tested, by handing it to the extension If overload with a
      /// plain null test.
      /// </summary>
      [DebuggerHidden]
      public static void IfNull<TExceptionType>(this object a_value, object a_valueToCheck, params object[] a_exceptionConstructorParams)
      {
         a_value.If<object, TExceptionType>(a_valueToCheck, o => o == null, a_exceptionConstructorParams);
      }

      /// <summary>
      /// Extension overload that also ignores a_value; it applies the same rule as the static
      /// two-type-parameter If further down.
      /// </summary>
      [DebuggerHidden]
      public static void If<TObjectType, TExceptionType>(this object a_value, TObjectType a_valueToCheck, Func<TObjectType, bool> a_conditionThrowIfTrue, params object[] a_exceptionConstructorParams)
      {
         // A null condition means no check, so nothing is thrown. When the condition returns true,
         // Activator.CreateInstance picks the TExceptionType constructor whose parameters match
         // a_exceptionConstructorParams; e.g. If<int, ArgumentException>(-1, v => v < 0, "must not
         // be negative") builds new ArgumentException("must not be negative"). With no extra
         // arguments, the parameterless constructor is used.
         if (a_conditionThrowIfTrue != null && a_conditionThrowIfTrue(a_valueToCheck))
            throw Activator.CreateInstance(typeof(TExceptionType), a_exceptionConstructorParams) as Exception;
      }

      /// <summary>
      /// Static counterpart of the extension IfNull: throws the caller-chosen exception type, built
      /// from the given constructor arguments, only when a_valueToCheck is null.
      /// </summary>
      [DebuggerHidden]
      public static void IfNull<TExceptionType>(object a_valueToCheck, params object[] a_exceptionConstructorParams)
      {
         If<object, TExceptionType>(a_valueToCheck, o => o == null, a_exceptionConstructorParams);
      }

      /// <summary>
      /// The condition is evaluated once on a_valueToCheck, and only a true result throws; a false
      /// result or a null condition returns normally.
      /// </summary>
      [DebuggerHidden]
      public static void If<TObjectType, TExceptionType>(TObjectType a_valueToCheck, Func<TObjectType, bool> a_conditionThrowIfTrue, params object[] a_exceptionConstructorParams)
      {
         if (a_conditionThrowIfTrue != null && a_conditionThrowIfTrue(a_valueToCheck))
            throw Activator.CreateInstance(typeof(TExceptionType), a_exceptionConstructorParams) as Exception;
      }

      /// <summary>
      /// Two-value form for checks that relate two arguments, e.g. If&lt;int, int,
      /// ArgumentException&gt;(start, end, (s, e) =&gt; s &gt; e, "start after end") throws when
      /// start is 7 and end is 3, and passes when start is 3 and end is 7.
      /// </summary>
      [DebuggerHidden]
      public static void If<TObjectType1, TObjectType2, TExceptionType>(TObjectType1 a_valueToCheck1, TObjectType2 a_valueToCheck2, Func<TObjectType1, TObjectType2, bool> a_conditionThrowIfTrue, params object[] a_exceptionConstructorParams)
      {
         if (a_conditionThrowIfTrue != null && a_conditionThrowIfTrue(a_valueToCheck1, a_valueToCheck2))
            throw Activator.CreateInstance(typeof(TExceptionType), a_exceptionConstructorParams) as Exception;
      }

      /// <summary>
      /// A null array passes. The message pluralizes by rank: a_rank 1 gives "1 dimension", a_rank
      /// 2 gives "2 dimensions". A null name prints as empty quotes, because string.Format writes
      /// null arguments as empty text.
      /// </summary>
      [DebuggerHidden]
      public static void IfDifferentRank(Array a_array, string a_name, int a_rank)
      {
         if (a_array != null && a_array.Rank != a_rank)
            throw new RankException(string.Format("Argument '{0}' must be an array with {1} dimension{2}.", (object) a_name, (object) a_rank, (object) (a_rank != 1 ? "s" : string.Empty)));
      }

      /// <summary>
      /// Name-less form, so the RankException message shows the argument name as ''.
      /// </summary>
      [DebuggerHidden]
      public static void IfDifferentRank(Array a_array, int a_rank)
      {
         Throw.IfDifferentRank(a_array, null, a_rank);
      }

      /// <summary>
      /// Exact-type test: an instance of a class derived from a_type fails, unlike
      /// IfIncompatibleType. A null value or a null a_type skips the check. The ArgumentException
      /// carries a_name as its ParamName.
      /// </summary>
      [DebuggerHidden]
      public static void IfDifferentType(object a_value, string a_name, Type a_type)
      {
         if (a_value != null && !(a_type == null) && a_value.GetType() != a_type)
            throw new ArgumentException(string.Format("Argument '{0}' must be of type {1}.", a_name, a_type.Name), a_name);
      }

      [DebuggerHidden]
      public static void IfDifferentType(object a_value, Type a_type)
      {
         Throw.IfDifferentType(a_value, null, a_type);
      }

      /// <summary>
      /// Assignability test: passes for a_type itself, for any derived type and, when a_type is an
      /// interface, for any implementing type. A null value or a null a_type skips the check.
      /// </summary>
      [DebuggerHidden]
      public static void IfIncompatibleType(object a_value, string a_name, Type a_type)
      {
         if (a_value != null && !(a_type == null) && !a_type.IsAssignableFrom(a_value.GetType()))
            throw new ArgumentException(string.Format("Argument '{0}' must be compatible with type {1}.", a_name, a_type.Name), a_name);
      }

      [DebuggerHidden]
      public static void IfIncompatibleType(object a_value, Type a_type)
      {
         Throw.IfIncompatibleType(a_value, null, a_type);
      }

      /// <summary>
      /// Each IfInvalidEnumValue overload boxes its value and hands it to IfInvalidEnumValueCore;
      /// the overloads without a name pass null.
      /// </summary>
      [DebuggerHidden]
      public static void IfInvalidEnumValue(int a_value, string a_name, Type a_enumType)
      {
         Throw.IfInvalidEnumValueCore(a_value, a_name, a_enumType);
      }

      [DebuggerHidden]
      public static void IfInvalidEnumValue(int a_value, Type a_enumType)
      {
         Throw.IfInvalidEnumValue(a_value, null, a_enumType);
      }

      /// <summary>
      /// The string is matched as a member name, and Enum.IsDefined compares names
      /// case-sensitively, so "red" fails for a member named Red.
      /// </summary>
      [DebuggerHidden]
      public static void IfInvalidEnumValue(string a_value, string a_name, Type a_enumType)
      {
         Throw.IfInvalidEnumValueCore(a_value, a_name, a_enumType);
      }

      [DebuggerHidden]
      public static void IfInvalidEnumValue(string a_value, Type a_enumType)
      {
         Throw.IfInvalidEnumValue(a_value, null, a_enumType);
      }

      [DebuggerHidden]
      public static void IfInvalidEnumValue(byte a_value, string a_name, Type a_enumType)
      {
         Throw.IfInvalidEnumValueCore(a_value, a_name, a_enumType);
      }

      [DebuggerHidden]
      public static void IfInvalidEnumValue(byte a_value, Type a_enumType)
      {
         Throw.IfInvalidEnumValue(a_value, null, a_enumType);
      }

      [DebuggerHidden]
      public static void IfInvalidEnumValue(short a_value, string a_name, Type a_enumType)
      {
         Throw.IfInvalidEnumValueCore(a_value, a_name, a_enumType);
      }

      [DebuggerHidden]
      public static void IfInvalidEnumValue(short a_value, Type a_enumType)
      {
         Throw.IfInvalidEnumValue(a_value, null, a_enumType);
      }

      /// <summary>
      /// Only a long-based enum fits this overload, and its values are the ones that can exceed the
      /// int reported in the exception.
      /// </summary>
      [DebuggerHidden]
      public static void IfInvalidEnumValue(long a_value, string a_name, Type a_enumType)
      {
         Throw.IfInvalidEnumValueCore(a_value, a_name, a_enumType);
      }

      [DebuggerHidden]
      public static void IfInvalidEnumValue(long a_value, Type a_enumType)
      {
         Throw.IfInvalidEnumValue(a_value, null, a_enumType);
      }

      /// <summary>
      /// Throws InvalidEnumArgumentException only when a_enumType is an enum without [Flags] and
      /// the value names no defined member. Flags enums, non-enum types and a null value all return
      /// without throwing.
      /// </summary>
      [DebuggerHidden]
      private static void IfInvalidEnumValueCore(object a_value, string a_name, Type a_enumType)
      {
         // flag is computed before any null test, so a_enumType must not be null.
         bool flag = a_enumType.GetCustomAttributes(typeof(FlagsAttribute), true).Length != 0;
         // Enum.IsDefined treats a string as a member name and a number as a member value. For a
         // number, it requires the enum's underlying type, so the overload called must match it,
         // e.g. the byte overload for a byte-based enum and the int overload for the default
         // int-based one.
         if (a_value != null && !(a_enumType.GetType() == null) && a_enumType.IsEnum && (!flag && !Enum.IsDefined(a_enumType, a_value)))
         {
            // An undefined name has no number to report, so the exception carries 0 as the invalid
            // value.
            if (a_value.GetType() == typeof(string))
               throw new InvalidEnumArgumentException(a_name, 0, a_enumType);
            int invalidValue = 0;
            // The converter is chosen by the enum's underlying type and turns the boxed value into
            // the int the exception reports, e.g. a short value 42 for a short-based enum is
            // reported as 42.
            TypeConverter converter = TypeDescriptor.GetConverter(Enum.GetUnderlyingType(a_enumType));
            try
            {
               // Any OverflowException from this conversion is swallowed and invalidValue stays 0,
               // so a long-based enum value outside the int range is reported as 0. Other
               // exceptions from the converter are not caught.
               invalidValue = (int) converter.ConvertTo(a_value, typeof (int));
            }
            catch (OverflowException ex)
            {
            }
            throw new InvalidEnumArgumentException(a_name, invalidValue, a_enumType);
         }
      }

      /// <summary>
      /// Empty is treated like null: both throw ArgumentNullException rather than
      /// ArgumentException, here with a null ParamName.
      /// </summary>
      [DebuggerHidden]
      public static void IfNullOrEmpty(ICollection a_col)
      {
         Throw.IfNullOrEmpty(a_col, null);
      }

      /// <summary>
      /// Count is read through ICollection, so the collection is never enumerated.
      /// </summary>
      [DebuggerHidden]
      public static void IfNullOrEmpty(ICollection a_col, string a_name)
      {
         if (a_col == null || a_col.Count == 0)
            throw new ArgumentNullException(a_name);
      }

      [DebuggerHidden]
      public static void IfNullOrEmpty(string a_value)
      {
         Throw.IfNullOrEmpty(a_value, null);
      }

      /// <summary>
      /// An empty string throws the same ArgumentNullException as null; a string of spaces passes,
      /// since only IsNullOrEmpty is checked.
      /// </summary>
      [DebuggerHidden]
      public static void IfNullOrEmpty(string a_value, string a_name)
      {
         if (string.IsNullOrEmpty(a_value))
            throw new ArgumentNullException(a_name);
      }

      /// <summary>
      /// Plain null guard with a fixed exception type, ArgumentNullException carrying a_name; the
      /// generic IfNull lets the caller choose the type instead.
      /// </summary>
      [DebuggerHidden]
      public static void IfNull(object a_value, string a_name)
      {
         if (a_value == null)
            throw new ArgumentNullException(a_name);
      }

      [DebuggerHidden]
      public static void IfNull(object a_value)
      {
         Throw.IfNull(a_value, null);
      }

      /// <summary>
      /// Inclusive range [a_minValue, a_maxValue]. Each overload keeps the value and both bounds of
      /// one primitive type, which IfOutOfRangeCore relies on when it compares them.
      /// </summary>
      [DebuggerHidden]
      public static void IfOutOfRange(int a_value, string a_name, int a_minValue, int a_maxValue)
      {
         Throw.IfOutOfRangeCore(a_value, a_name, a_minValue, a_maxValue);
      }

      /// <summary>
      /// Passes a null name, so the ArgumentOutOfRangeException gets a null ParamName and the
      /// message prints the name as empty quotes.
      /// </summary>
      [DebuggerHidden]
      public static void IfOutOfRange(int a_value, int a_minValue, int a_maxValue)
      {
         Throw.IfOutOfRange(a_value, null, a_minValue, a_maxValue);
      }

      /// <summary>
      /// A byte cannot be negative, so a minimum of 0 never throws on the low side.
      /// </summary>
      [DebuggerHidden]
      public static void IfOutOfRange(byte a_value, string a_name, byte a_minValue, byte a_maxValue)
      {
         Throw.IfOutOfRangeCore(a_value, a_name, a_minValue, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRange(byte a_value, byte a_minValue, byte a_maxValue)
      {
         Throw.IfOutOfRange(a_value, null, a_minValue, a_maxValue);
      }

      /// <summary>
      /// char bounds compare by UTF-16 code unit, so a range of 'a' to 'z' rejects 'A' and any
      /// non-ASCII letter.
      /// </summary>
      [DebuggerHidden]
      public static void IfOutOfRange(char a_value, string a_name, char a_minValue, char a_maxValue)
      {
         Throw.IfOutOfRangeCore(a_value, a_name, a_minValue, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRange(char a_value, char a_minValue, char a_maxValue)
      {
         Throw.IfOutOfRange(a_value, null, a_minValue, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRange(decimal a_value, string a_name, decimal a_minValue, decimal a_maxValue)
      {
         Throw.IfOutOfRangeCore(a_value, a_name, a_minValue, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRange(decimal a_value, decimal a_minValue, decimal a_maxValue)
      {
         Throw.IfOutOfRange(a_value, null, a_minValue, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRange(double a_value, string a_name, double a_minValue, double a_maxValue)
      {
         Throw.IfOutOfRangeCore(a_value, a_name, a_minValue, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRange(double a_value, double a_minValue, double a_maxValue)
      {
         Throw.IfOutOfRange(a_value, null, a_minValue, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRange(float a_value, string a_name, float a_minValue, float a_maxValue)
      {
         Throw.IfOutOfRangeCore(a_value, a_name, a_minValue, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRange(float a_value, float a_minValue, float a_maxValue)
      {
         Throw.IfOutOfRange(a_value, null, a_minValue, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRange(short a_value, string a_name, short a_minValue, short a_maxValue)
      {
         Throw.IfOutOfRangeCore(a_value, a_name, a_minValue, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRange(short a_value, short a_minValue, short a_maxValue)
      {
         Throw.IfOutOfRange(a_value, null, a_minValue, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRange(long a_value, string a_name, long a_minValue, long a_maxValue)
      {
         Throw.IfOutOfRangeCore(a_value, a_name, a_minValue, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRange(long a_value, long a_minValue, long a_maxValue)
      {
         Throw.IfOutOfRange(a_value, null, a_minValue, a_maxValue);
      }

      /// <summary>
      /// The value is boxed as IComparable and the bounds as ValueType. A primitive's
      /// CompareTo(object) throws ArgumentException unless the other object has the same type,
      /// which the typed overloads ensure. With min 1 and max 5, values 1 and 5 pass, while 0 and 6
      /// throw. Nothing checks that min is at most max: with min 5 and max 1, every value throws.
      /// </summary>
      [DebuggerHidden]
      private static void IfOutOfRangeCore(IComparable a_value, string a_name, ValueType a_minValue, ValueType a_maxValue)
      {
         // For double and float, CompareTo orders NaN below every number, so a NaN value throws
         // whenever a_minValue is not NaN. Only this message puts quotes around the name; the
         // other three range checks do not.
         if (a_value.CompareTo(a_minValue) < 0 || 0 < a_value.CompareTo(a_maxValue))
            throw new ArgumentOutOfRangeException(a_name, a_value, string.Format("Argument '{0}' must be greater than or equal to {1} and less than or equal to {2}.", a_name, a_minValue, a_maxValue));
      }

      /// <summary>
      /// Exclusive range (a_lowerBound, a_upperBound): a value equal to either bound fails.
      /// </summary>
      [DebuggerHidden]
      public static void IfOutOfRangeExclusive(int a_value, string a_name, int a_lowerBound, int a_upperBound)
      {
         Throw.IfOutOfRangeExclusiveCore(a_value, a_name, a_lowerBound, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeExclusive(int a_value, int a_lowerBound, int a_upperBound)
      {
         Throw.IfOutOfRangeExclusive(a_value, null, a_lowerBound, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeExclusive(byte a_value, string a_name, byte a_lowerBound, byte a_upperBound)
      {
         Throw.IfOutOfRangeExclusiveCore(a_value, a_name, a_lowerBound, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeExclusive(byte a_value, byte a_lowerBound, byte a_upperBound)
      {
         Throw.IfOutOfRangeExclusive(a_value, null, a_lowerBound, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeExclusive(char a_value, string a_name, char a_lowerBound, char a_upperBound)
      {
         Throw.IfOutOfRangeExclusiveCore(a_value, a_name, a_lowerBound, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeExclusive(char a_value, char a_lowerBound, char a_upperBound)
      {
         Throw.IfOutOfRangeExclusive(a_value, null, a_lowerBound, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeExclusive(decimal a_value, string a_name, decimal a_lowerBound, decimal a_upperBound)
      {
         Throw.IfOutOfRangeExclusiveCore(a_value, a_name, a_lowerBound, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeExclusive(decimal a_value, decimal a_lowerBound, decimal a_upperBound)
      {
         Throw.IfOutOfRangeExclusive(a_value, null, a_lowerBound, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeExclusive(double a_value, string a_name, double a_lowerBound, double a_upperBound)
      {
         Throw.IfOutOfRangeExclusiveCore(a_value, a_name, a_lowerBound, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeExclusive(double a_value, double a_lowerBound, double a_upperBound)
      {
         Throw.IfOutOfRangeExclusive(a_value, null, a_lowerBound, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeExclusive(float a_value, string a_name, float a_lowerBound, float a_upperBound)
      {
         Throw.IfOutOfRangeExclusiveCore(a_value, a_name, a_lowerBound, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeExclusive(float a_value, float a_lowerBound, float a_upperBound)
      {
         Throw.IfOutOfRangeExclusive(a_value, null, a_lowerBound, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeExclusive(short a_value, string a_name, short a_lowerBound, short a_upperBound)
      {
         Throw.IfOutOfRangeExclusiveCore(a_value, a_name, a_lowerBound, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeExclusive(short a_value, short a_lowerBound, short a_upperBound)
      {
         Throw.IfOutOfRangeExclusive(a_value, null, a_lowerBound, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeExclusive(long a_value, string a_name, long a_lowerBound, long a_upperBound)
      {
         Throw.IfOutOfRangeExclusiveCore(a_value, a_name, a_lowerBound, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeExclusive(long a_value, long a_lowerBound, long a_upperBound)
      {
         Throw.IfOutOfRangeExclusive(a_value, null, a_lowerBound, a_upperBound);
      }

      /// <summary>
      /// Both comparisons include equality: with bounds 1 and 5, values 2 to 4 pass, while 1 and 5
      /// throw. Adjacent integer bounds such as 3 and 4 leave no value that passes.
      /// </summary>
      [DebuggerHidden]
      private static void IfOutOfRangeExclusiveCore(IComparable a_value, string a_name, ValueType a_lowerBound, ValueType a_upperBound)
      {
         if (a_value.CompareTo(a_lowerBound) <= 0 || 0 <= a_value.CompareTo(a_upperBound))
            throw new ArgumentOutOfRangeException(a_name, a_value, string.Format("Argument {0} must be greater than {1} and less than {2}.", a_name, a_lowerBound, a_upperBound));
      }

      /// <summary>
      /// Half-open range (a_lowerBound, a_maxValue]: a value equal to the lower bound fails, and
      /// one equal to the maximum passes.
      /// </summary>
      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMax(int a_value, string a_name, int a_lowerBound, int a_maxValue)
      {
         Throw.IfOutOfRangeIncludeMaxCore(a_value, a_name, a_lowerBound, a_maxValue);
      }

      /// <summary>
      /// Name-less form; the exception's ParamName is null.
      /// </summary>
      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMax(int a_value, int a_lowerBound, int a_maxValue)
      {
         Throw.IfOutOfRangeIncludeMax(a_value, null, a_lowerBound, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMax(byte a_value, string a_name, byte a_lowerBound, byte a_maxValue)
      {
         Throw.IfOutOfRangeIncludeMaxCore(a_value, a_name, a_lowerBound, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMax(byte a_value, byte a_lowerBound, byte a_maxValue)
      {
         Throw.IfOutOfRangeIncludeMax(a_value, null, a_lowerBound, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMax(char a_value, string a_name, char a_lowerBound, char a_maxValue)
      {
         Throw.IfOutOfRangeIncludeMaxCore(a_value, a_name, a_lowerBound, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMax(char a_value, char a_lowerBound, char a_maxValue)
      {
         Throw.IfOutOfRangeIncludeMax(a_value, null, a_lowerBound, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMax(decimal a_value, string a_name, decimal a_lowerBound, decimal a_maxValue)
      {
         Throw.IfOutOfRangeIncludeMaxCore(a_value, a_name, a_lowerBound, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMax(decimal a_value, decimal a_lowerBound, decimal a_maxValue)
      {
         Throw.IfOutOfRangeIncludeMax(a_value, null, a_lowerBound, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMax(double a_value, string a_name, double a_lowerBound, double a_maxValue)
      {
         Throw.IfOutOfRangeIncludeMaxCore(a_value, a_name, a_lowerBound, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMax(double a_value, double a_lowerBound, double a_maxValue)
      {
         Throw.IfOutOfRangeIncludeMax(a_value, null, a_lowerBound, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMax(float a_value, string a_name, float a_lowerBound, float a_maxValue)
      {
         Throw.IfOutOfRangeIncludeMaxCore(a_value, a_name, a_lowerBound, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMax(float a_value, float a_lowerBound, float a_maxValue)
      {
         Throw.IfOutOfRangeIncludeMax(a_value, null, a_lowerBound, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMax(short a_value, string a_name, short a_lowerBound, short a_maxValue)
      {
         Throw.IfOutOfRangeIncludeMaxCore(a_value, a_name, a_lowerBound, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMax(short a_value, short a_lowerBound, short a_maxValue)
      {
         Throw.IfOutOfRangeIncludeMax(a_value, null, a_lowerBound, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMax(long a_value, string a_name, long a_lowerBound, long a_maxValue)
      {
         Throw.IfOutOfRangeIncludeMaxCore(a_value, a_name, a_lowerBound, a_maxValue);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMax(long a_value, long a_lowerBound, long a_maxValue)
      {
         Throw.IfOutOfRangeIncludeMax(a_value, null, a_lowerBound, a_maxValue);
      }

      /// <summary>
      /// The lower bound is compared with &lt;= and the maximum with &lt;, so with lower bound 1
      /// and max 5: 1 throws, 2 through 5 pass, 6 throws.
      /// </summary>
      [DebuggerHidden]
      private static void IfOutOfRangeIncludeMaxCore(IComparable a_value, string a_name, ValueType a_lowerBound, ValueType a_maxValue)
      {
         if (a_value.CompareTo(a_lowerBound) <= 0 || 0 < a_value.CompareTo(a_maxValue))
            throw new ArgumentOutOfRangeException(a_name, a_value, string.Format("Argument {0} must be greater than {1} and less than or equal to {2}.", a_name, a_lowerBound, a_maxValue));
      }

      /// <summary>
      /// Half-open range [a_minValue, a_upperBound), the mirror of IfOutOfRangeIncludeMax: a value
      /// equal to the minimum passes, and one equal to the upper bound fails.
      /// </summary>
      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMin(int a_value, string a_name, int a_minValue, int a_upperBound)
      {
         Throw.IfOutOfRangeIncludeMinCore(a_value, a_name, a_minValue, a_upperBound);
      }

      /// <summary>
      /// Name-less form; the exception's ParamName is null.
      /// </summary>
      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMin(int a_value, int a_minValue, int a_upperBound)
      {
         Throw.IfOutOfRangeIncludeMin(a_value, null, a_minValue, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMin(byte a_value, string a_name, byte a_minValue, byte a_upperBound)
      {
         Throw.IfOutOfRangeIncludeMinCore(a_value, a_name, a_minValue, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMin(byte a_value, byte a_minValue, byte a_upperBound)
      {
         Throw.IfOutOfRangeIncludeMin(a_value, null, a_minValue, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMin(char a_value, string a_name, char a_minValue, char a_upperBound)
      {
         Throw.IfOutOfRangeIncludeMinCore(a_value, a_name, a_minValue, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMin(char a_value, char a_minValue, char a_upperBound)
      {
         Throw.IfOutOfRangeIncludeMin(a_value, null, a_minValue, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMin(decimal a_value, string a_name, decimal a_minValue, decimal a_upperBound)
      {
         Throw.IfOutOfRangeIncludeMinCore(a_value, a_name, a_minValue, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMin(decimal a_value, decimal a_minValue, decimal a_upperBound)
      {
         Throw.IfOutOfRangeIncludeMin(a_value, null, a_minValue, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMin(double a_value, string a_name, double a_minValue, double a_upperBound)
      {
         Throw.IfOutOfRangeIncludeMinCore(a_value, a_name, a_minValue, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMin(double a_value, double a_minValue, double a_upperBound)
      {
         Throw.IfOutOfRangeIncludeMin(a_value, null, a_minValue, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMin(float a_value, string a_name, float a_minValue, float a_upperBound)
      {
         Throw.IfOutOfRangeIncludeMinCore(a_value, a_name, a_minValue, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMin(float a_value, float a_minValue, float a_upperBound)
      {
         Throw.IfOutOfRangeIncludeMin(a_value, null, a_minValue, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMin(short a_value, string a_name, short a_minValue, short a_upperBound)
      {
         Throw.IfOutOfRangeIncludeMinCore(a_value, a_name, a_minValue, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMin(short a_value, short a_minValue, short a_upperBound)
      {
         Throw.IfOutOfRangeIncludeMin(a_value, null, a_minValue, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMin(long a_value, string a_name, long a_minValue, long a_upperBound)
      {
         Throw.IfOutOfRangeIncludeMinCore(a_value, a_name, a_minValue, a_upperBound);
      }

      [DebuggerHidden]
      public static void IfOutOfRangeIncludeMin(long a_value, long a_minValue, long a_upperBound)
      {
         Throw.IfOutOfRangeIncludeMin(a_value, null, a_minValue, a_upperBound);
      }

      /// <summary>
      /// With min 1 and upper bound 5: 0 throws, 1 through 4 pass, 5 throws. For an int index into
      /// a list of Count n, bounds 0 and n accept exactly the indexes 0 to n-1.
      /// </summary>
      [DebuggerHidden]
      private static void IfOutOfRangeIncludeMinCore(IComparable a_value, string a_name, ValueType a_minValue, ValueType a_upperBound)
      {
         if (a_value.CompareTo(a_minValue) < 0 || 0 <= a_value.CompareTo(a_upperBound))
            throw new ArgumentOutOfRangeException(a_name, a_value, string.Format("Argument {0} must be greater than or equal to {1} and less than {2}.", a_name, a_minValue, a_upperBound));
      }
   }
}

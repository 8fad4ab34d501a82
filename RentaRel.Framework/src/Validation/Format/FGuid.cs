using System;
using System.Globalization;

namespace RentaRel.Framework.Validation.Format
{
	/// <summary>
	/// Klasa ułatwiająca konwersję elementów będących typem Guid
	/// </summary>
	public static class FGuid
	{
		/// <summary>
		/// Formatowanie Guid'a do ciągu znaków (HEX - 32 znaki). Jeżeli Guid = Guid.Empty to zwraca "(brak)"
		/// </summary>
		/// <param name="a_value"></param>
		/// <returns></returns>
		public static string FormatGuid(this Guid a_value)
		{
			return FormatGuid(a_value, "(brak)");
		}

		/// <summary>
		/// Formatowanie Guid'a do ciągu znaków (HEX - 32 znaki).
		/// </summary>
		/// <param name="a_value"></param>
		/// <param name="a_blankValue"></param>
		/// <returns></returns>
		public static string FormatGuid(this Guid a_value, string a_blankValue)
		{
			if (a_value == Guid.Empty)
			{
				return a_blankValue;
			}
			// The "N" format gives 32 hex digits without hyphens or braces, upper-cased
			// invariantly so the result does not depend on the culture.
			return a_value.ToString("N").ToUpper(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Przekształcenie obiektu o dowolnym typie na Guid. Zwraca Guid.Empty, w przypdaku błędu konwersji oraz gdy zmienna wenetrzna ma wartość null.
		/// </summary>
		/// <param name="a_value"></param>
		/// <returns></returns>
		public static Guid ReadGuid(object a_value)
		{
			if (a_value == null)
			{
				return Guid.Empty;
			}

			if (a_value is Guid)
			{
				return (Guid)a_value;
			}
			else if (a_value is byte[] array)
			{
				return ReadGuid(array);
			}
			else if (a_value is string stringValue)
			{
				try
				{
					// Any string the Guid constructor rejects, such as a wrong length or bad hex,
					// yields Guid.Empty instead of an exception.
					return new Guid(stringValue);
				}
				catch (Exception)
				{
					return Guid.Empty;
				}
			}
			else
			{
				return Guid.Empty;
			}
		}

		/// <summary>
		/// Przekształcenie tablicy bajtów na Guid, w przypadku błędu zwraca Guid.Empty
		/// </summary>
		/// <param name="a_array"></param>
		/// <returns></returns>
		public static Guid ReadGuid(byte[] a_array)
		{
			if (a_array != null && a_array.Length == 16)
			{
				// The first eight bytes are reversed per field (4, 2, 2) before the Guid
				// constructor reads them, so the input is taken in big-endian field order and the
				// last eight bytes stay as given; an array of any length other than 16 gives
				// Guid.Empty.
				return new Guid(new byte[] { a_array[3], a_array[2], a_array[1], a_array[0], a_array[5], a_array[4], a_array[7], a_array[6], a_array[8], a_array[9], a_array[10], a_array[11], a_array[12], a_array[13], a_array[14], a_array[15] });
			}
			else
			{
				return Guid.Empty;
			}
		}
	}
}

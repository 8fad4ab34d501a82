using System;
using System.Globalization;
using System.Text;

namespace RentaRel.Framework.Validation.Format
{
	/// <summary>
	/// Klasa ułatwiająca konwersje elementów będących typem int
	/// </summary>
	public static class FInt
	{
		/// <summary>
		/// Formatowanie zmiennej typu int do postaci tekstowej. Jeżeli zmienna ma wartość int.MinValue, zwrócony będzie ciąg "(brak)"
		/// </summary>
		/// <param name="a_value"></param>
		/// <returns></returns>
		public static string FormatInt(this int a_value)
		{
			return FormatInt(a_value, "(brak)");
		}

		/// <summary>
		/// Formatowanie zmiennej typu int do postaci tekstowej. Jeżeli zmienna ma wartość int.MinValue, zwrócona będzie wartość a_blankValue
		/// </summary>
		/// <param name="a_value"></param>
		/// <param name="a_blankValue"></param>
		/// <returns></returns>
		public static string FormatInt(this int a_value, string a_blankValue)
		{
			// int.MinValue is treated as the "no value" marker, so that number itself can never be
			// printed.
			if (a_value == int.MinValue)
			{
				return a_blankValue;
			}
			return a_value.ToString();
		}

		/// <summary>
		/// Zwraca int'a odczytnego z ciągu znaków
		/// </summary>
		/// <param name="a_number"></param>
		/// <param name="a_default"></param>
		/// <returns></returns>
		public static int ReadInt(string a_number, int a_default)
		{
			if (!string.IsNullOrEmpty(a_number))
			{
				if (int.TryParse(a_number, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
				{
					return number;
				}
			}

			return a_default;
		}

		/// <summary>
		/// Zwraca int'a odczytanego z dowolnego obiektu, w razie braku lub błędu konwersji zwraca zadany jako drugi parametr.
		/// </summary>
		/// <param name="a_input"></param>
		/// <param name="a_default"></param>
		/// <returns></returns>
		public static int ReadInt(object a_input, int a_default)
		{
			if (a_input == null)
			{
				return a_default;
			}

			if (a_input is int)
			{
				return (int)a_input;
			}

			if (a_input is string stringValue)
			{
				return ReadInt(stringValue, a_default);

			}

			if (a_input is IConvertible convertible)
			{
				try
				{
					// Types such as double, decimal or long go through IConvertible; values out of
					// range or not convertible fall back to the default instead of throwing.
					return convertible.ToInt32(CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
					return a_default;
				}
			}

			return a_default;
		}

		/// <summary>
		/// Konwertuje liczbę na ciąg znaków przedstawiający tę liczbę zapisaną cyframi rzymskimi. 
		/// Wielokrotność tysięcy jest reprezentowana przez cyfrę 'M', ponieważ ten symbol reprezentuje liczbę tysiąc w zapisie rzymskim.
		/// Ciąg wynikowy jest w formacie wielkich liter.
		/// Liczby mniejsze od 1 oraz większe od 3999 są konwertowane na ciąg cyfr otrzymanych przez wywołanie metody ToString().
		/// Format: M - 1000; D - 500; C - 100; L - 50; X - 10; V - 5; I - 1
		/// </summary>
		/// <param name="a_value"></param>
		/// <returns></returns>
		public static string FormatRomanNumber(int a_value)
		{
			if (a_value <= 0 || a_value >= 4000)
			{
				return a_value.ToString();
			}

			// Each full thousand adds one 'M', so 3999 gives "MMM" followed by the hundreds, tens
			// and units: 3999 -> MMMCMXCIX.
			var output = new StringBuilder(new string('M', a_value / 1000));

			a_value %= 1000;
			// Each decimal digit is converted with its own letter triple of one, five and ten; for
			// example 400 uses "CDM" and gives "CD".
			output.Append(FormatRomanDigit(a_value / 100, "CDM"));

			a_value %= 100;
			output.Append(FormatRomanDigit(a_value / 10, "XLC"));

			output.Append(FormatRomanDigit(a_value % 10, "IVX"));

			return output.ToString();
		}

		/// <summary>
		/// Metoda pomocnicza dla metody FormatRomanNumber zamieniająca pojedynczą cyfrę na wielkie litery cyfry w formacie rzymskim
		/// </summary>
		/// <param name="a_digit"></param>
		/// <param name="a_letters"></param>
		/// <returns></returns>
		private static string FormatRomanDigit(int a_digit, string a_letters)
		{
			switch (a_digit)
			{
				case 1:
				case 2:
				case 3:
					return new string(a_letters[0], a_digit);
				case 4:
					return new string(a_letters[0], 1) + a_letters[1];
				case 5:
					return a_letters[1].ToString();
				case 6:
				case 7:
				case 8:
					return new string(a_letters[1], 1) + new string(a_letters[0], a_digit - 5);
				case 9:
					// Nine is written as one followed by the ten letter, so for the units it gives
					// "IX".
					return new string(a_letters[0], 1) + a_letters[2];
				case 0:
					// A zero digit gives null, which StringBuilder.Append ignores, so that
					// position simply adds nothing.
					return null;
				default:
					throw new ArgumentException("Cyfry muszą być z zakresu 0 - 9");
			}
		}
	}
}

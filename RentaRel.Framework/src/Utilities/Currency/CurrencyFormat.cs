using System;
using System.Text;

namespace RentaRel.Framework.Utilities.Currency
{
	/// <summary>
	/// Klasa do zamiany liczb na postać wartości pieniężnej.
	/// Np. 12 => "Dwanaście złotych", 23.56 => "Dwadzieścia trzy złote i pięćdziesiąt sześć groszy"
	/// </summary>
	public static class CurrencyFormat
	{
		#region Privates

		/// <summary>
		/// Every word ends with a space; the words are joined by these spaces, which are all
		/// removed when a_spacesBetween is false.
		/// </summary>
		private static string[] Sm_arrText0 = new string[] {"zero ", "jeden ", "dwa ", "trzy ", "cztery ", "pięć ", "sześć ", "siedem ", "osiem ", "dziewięć "};

		private static string[] Sm_arrText11 = new string[] {"dziesięć ", "jedenaście ", "dwanaście ", "trzynaście ", "czternaście ", "piętnaście ", "szesnaście ", "siedemnaście ", "osiemnaście ", "dziewiętnaście "};

		private static string[] Sm_arrText20 = new string[] {"dwadzieścia ", "trzydzieści ", "czterdzieści ", "pięćdziesiąt ", "sześćdziesiąt ", "siedemdziesiąt ", "osiemdziesiąt ", "dziewięćdziesiąt "};

		private static string[] Sm_arrText100 = new string[] {"sto ", "dwieście ", "trzysta ", "czterysta ", "pięćset ", "sześćset ", "siedemset ", "osiemset ", "dziewięćset "};

		/// <summary>
		/// The three forms of each unit: index 0 for exactly one, 1 for counts ending in 2 to 4
		/// (but not 12 to 14), and 2 for the rest. ConvertGetName picks the index.
		/// </summary>
		private static string[] Sm_arrText1000 = new string[] {"tysiąc ", "tysiące ", "tysięcy "};

		private static string[] Sm_arrText1000000 = new string[] {"milion ", "miliony ", "milionów "};

		private static string[] Sm_arrTextPLN = new string[] {"złoty ", "złote ", "złotych "};

		private static string[] Sm_arrTextGR = new string[] {"grosz ", "grosze ", "groszy "};

		#endregion


		#region Public operations

		/// <summary>
		/// Zamienia rzeczywistą wartość waluty na jego postać wartości słownej.
		/// </summary>
		/// <param name="a_amount">Wartość pieniężna</param>
		/// <returns></returns>
		public static string ConvertCurrencyToString(decimal a_amount)
		{
			// Defaults: grosze as digits, shown only when not zero, and no words for zero złoty.
			// 12.05 gives "dwanaście złotych 5/100", and 0.50 gives just "50/100".
			return ConvertCurrencyToString(a_amount, false, false, false, true, true);
		}


		/// <summary>
		/// Zamienia rzeczywistą wartość waluty na jego postać wartości słownej.
		/// </summary>
		/// <param name="a_amount">Wartość pieniężna</param>
		/// <param name="a_zeroZL">Czy ma się pojawić człon "Złotych" gdy wynik to "zero złotych"</param>
		/// <param name="a_zeroGR">Czy ma się pojawiać człon "gr" gdy wynik to "zero groszy"</param>
		/// <param name="a_groszy">Czy ma się pojawić człon "groszy"</param>
		/// <param name="a_spacesBetween">Czy mają się pojawiać spacje między zwróconymi słowami</param>
		/// <returns></returns>
		public static string ConvertCurrencyToString(decimal a_amount, bool a_grByWords, bool a_zeroZL, bool a_zeroGR, bool a_groszy, bool a_spacesBetween)
		{
			if(a_amount < 0)
				throw new ArithmeticException("Kwota nie może być ujemna.");
			// ToInt64 truncates, so digits beyond two decimal places are dropped: 23.567 gives 23
			// and 56.
			long mainValue = decimal.ToInt64(a_amount);
			long restValue = decimal.ToInt64((a_amount - mainValue)*100);

			return ConvertCurrencyToString(mainValue, restValue, a_grByWords, a_zeroZL, a_zeroGR, a_groszy, a_spacesBetween).ToString();
		}
		#endregion


		#region Privates

		private static StringBuilder ConvertCurrencyToString(long a_mainValue, long a_restValue, bool a_grByWords, bool a_zeroZL, bool a_zeroGR, bool a_groszy, bool a_spacesBetween)
		{
			StringBuilder result = CurrencyFormat.ConvertNumberToString(a_mainValue, a_zeroZL);

			// The currency name is added only when words were written, so zero złoty without
			// a_zeroZL yields nothing for the złoty part.
			if(result.Length > 0)
				result.Append(ConvertGetName(a_mainValue, Sm_arrTextPLN));

			if(a_grByWords)
			{
				StringBuilder restValue = CurrencyFormat.ConvertNumberToString(a_restValue, a_zeroGR);

				if(restValue.Length > 0)
				{
					result.Append(restValue.ToString());
					if(a_groszy)
						result.Append(ConvertGetName(a_restValue, Sm_arrTextGR));
				}
			}
			else
			{
				// The grosze are written as a plain number over 100 without padding, e.g. 5 grosze
				// as "5/100".
				if(a_zeroGR || a_restValue > 0)
					result.AppendFormat("{0}/100", a_restValue);
			}

			if(!a_spacesBetween)
				result.Replace(" ", String.Empty);

			return result;
		}


		private static StringBuilder ConvertNumberToString(long a_currency, bool a_zero)
		{
			StringBuilder result = new StringBuilder();

			// Only 0 to 999 999 999 is spelled out; anything larger leaves the text empty, or
			// "zero" when a_zero is set.
			if(a_currency >= 0 && a_currency <= 999999999)
			{
				long current = a_currency/1000000;
				if(current > 0)
				{
					result.Append(Convert1000ToString(current));
					// Each group is followed by its unit in the matching form: 2 000 000 gives
					// "dwa miliony", 5 000 000 gives "pięć milionów", and 1 000 gives "jeden
					// tysiąc".
					result.Append(ConvertGetName(current, Sm_arrText1000000));
				}

				current = (a_currency / 1000) % 1000;
				if(current > 0)
				{
					result.Append(Convert1000ToString(current));
					result.Append(ConvertGetName(current, Sm_arrText1000));
				}

				current = a_currency % 1000;
				if(current > 0)
				{
					result.Append(Convert1000ToString(current));
				}
			}

			if(a_zero && result.Length == 0)
				result.Append(Sm_arrText0[0]);

			return result;
		}

		/// <summary>
		/// Zamiana wartości rzeczywistej na słowną (tylko do wartości 1000).
		/// </summary>
		/// <param name="a_currency">wartość (nie może być większe niż 1000)</param>
		/// <returns></returns>
		private static string Convert1000ToString(long a_currency)
		{
			StringBuilder result = new StringBuilder();
			long value = a_currency;
			// Splits the value into ones, tens and hundreds; digits above the hundreds are
			// dropped, so the value must be 0 to 999. 215 gives 2, 1, 5 and "dwieście piętnaście".
			long d1 = value % 10; value = value / 10;
			long d10 = value % 10; value = value / 10;
			long d100 = value % 10;
			
			if(d100 > 0)
				result.Append(Sm_arrText100[d100 - 1]);
			
			if (d10 > 0)
			{
				// Ten to nineteen are single words and take no separate ones digit.
				if(d10 == 1)
				{
					result.Append(Sm_arrText11[d1]);
					return result.ToString();
				}
				else
					result.Append(Sm_arrText20[d10-2]);
			}

			// A zero ones digit adds nothing, so "zero" never appears inside a number.
			if(d1 > 0)
				result.Append(Sm_arrText0[d1]);

			return result.ToString();
		}


		/// <summary>
		/// Zwraca nazwę jednostki.
		/// </summary>
		/// <param name="a_number"></param>
		/// <param name="a_arrText"></param>
		/// <returns></returns>
		private static string ConvertGetName(long a_number, string[] a_arrText)
		{
			string result = String.Empty;

			long d10 = a_number % 100;
			long d1 = a_number % 10;

			if (a_number == 1)
				result += a_arrText[0];
			else
			{
				if (a_number > 0)
				{
					// Counts ending in 2 to 4 take form 1 unless the last two digits are 12 to 14:
					// 22 and 102 give "złote", while 12 and 112 give "złotych". Every other count,
					// 0 and 101 included, takes form 2.
					bool isSw = ((d10 < 10) && (d1 >= 2) && (d1 <= 4) && (Convert.ToBoolean(true))) || ((d10 > 20) && (d1 >= 2) && (d1 <= 4));
					if ((a_number < 5) || (true == isSw))
					{
						result += a_arrText[1];
						return result;
					}
				}
				result += a_arrText[2];
			}
			return result;
		}
		#endregion
	}
}

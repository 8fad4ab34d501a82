using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace RentaRel.Framework.Validation.Format
{
	/// <summary>
	/// Klasa ułatwiajaca konwersję elementów będących ciągami znaków
	/// </summary>
	public static class FString
	{
		/// <summary>
		/// Metoda pomocnicza służąca do sprawdzenia, czy podany ciąg pasuje do danego wzorca.
		/// </summary>
		/// <param name="a_input"></param>
		/// <param name="a_pattern"></param>
		/// <returns></returns>
		public static bool CheckRegex(this string a_input, string a_pattern)
		{
			return (!string.IsNullOrEmpty(a_input) && a_pattern != null && Regex.IsMatch(a_input, a_pattern));
		}

		#region [ Split, Camel, CyrLat ]

		/// <summary>
		/// Rozdzielenie tekstu na tablicę stringów i zwrócenie jako wynik
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_delim"></param>
		/// <returns></returns>
		public static string[] Split(this string a_text, string a_delim)
		{
			return a_text != null ? a_text.Split(new string[] { a_delim }, StringSplitOptions.None) : new string[] { };
		}

		/// <summary>
		/// Zamiana tekstu z ą ś ę ć ź ż ń ł Ł _ N i _ Ś na a s e c z z n L _ L i _ S (Przydatne z uwagi na oporność usługi webservice na znaki narodowe)
		/// </summary>
		/// <param name="a_text"></param>
		/// <returns></returns>
		public static string ConvertPl(this string a_text)
		{
			if (!string.IsNullOrEmpty(a_text))
			{
				StringBuilder resultString = new StringBuilder();

				using (TextReader textReader = new StringReader(a_text))
				{
					using (TextWriter textWriter = new StringWriter(resultString))
					{
						int chup = textReader.Read();

						while (chup != -1)
						{
							char chdown = Convert.ToChar(chup);
							//Odczytany znak zapisujemy po zamianie
							textWriter.Write(FChar.ChangePolishSpecificCharacter(chdown));
							//Odczytujemy następny znak
							chup = textReader.Read();
						}
					}
				}

				return resultString.ToString();
			}

			return a_text;
		}

		/// <summary>
		/// Zamiana tekstu z ą ś ę ć ź ż ń ł Ł Ń i Ś na unikod Rtf ('A5 'B9 'C7 'E6 'EA 'CA 'AF 'BF 'B3 'A3 'F1 'D1 'D3 'F2 'BB 'BC)
		/// </summary>
		/// <param name="a_text"></param>
		/// <returns></returns>
		public static string ConvertPlRtf(this string a_text)
		{
			if (!string.IsNullOrEmpty(a_text))
			{
				StringBuilder resultString = new StringBuilder();

				using (TextReader textReader = new StringReader(a_text))
				{
					using (TextWriter textWriter = new StringWriter(resultString))
					{
						int chup = textReader.Read();

						while (chup != -1)
						{
							char chdown = Convert.ToChar(chup);
							//Odczytany znak zapisujemy po zamianie
							textWriter.Write(FChar.ChangePolishSpecificCharacterToRtf(chdown));
							//Odczytujemy następny znak
							chup = textReader.Read();
						}
					}
				}

				return resultString.ToString();
			}

			return a_text;
		}

		/// <summary>
		/// Zamiana tekstu: unikod Rtf ('A5 'B9 'C7 'E6 'EA 'CA 'AF 'BF 'B3 'A3 'F1 'D1 'D3 'F2 'BB 'BC ) na znaki ą ś ę ć ź ż ń ł Ł Ń i Ś 
		/// </summary>
		/// <param name="a_text"></param>
		/// <returns></returns>
		public static string ConvertRtfPl(this string a_text)
		{
			if (!string.IsNullOrEmpty(a_text))
			{
				StringBuilder resultString = new StringBuilder();

				using (TextReader textReader = new StringReader(a_text))
				{
					using (TextWriter textWriter = new StringWriter(resultString))
					{
						Queue<char> charQueue = new Queue<char>();

						int chffup = textReader.Read();

						while (chffup != -1)
						{
							char chffdown = Convert.ToChar(chffup);

							charQueue.Enqueue(chffdown);

							// Here the RTF codes \'xx are four characters, so the queue acts as a
							// sliding window of four; on a miss only the oldest character goes
							// out, and on a hit all four are replaced by one letter.
							if (charQueue.Count == 4)
							{
								char output = new string(charQueue.ToArray()).ChangePolishSpecificRtfToCharacter();
								if (output == default(char))
								{
									textWriter.Write(charQueue.Dequeue());
								}
								else
								{
									textWriter.Write(output);
									charQueue.Clear();
								}
							}

							chffup = textReader.Read();
						}

						//zapisanie znaków pozostałych w kolejce
						if (charQueue.Count > 0)
						{
							// Up to three trailing characters are too short to form a code and are
							// written out unchanged.
							textWriter.Write(new string(charQueue.ToArray()));
							charQueue.Clear();
						}
					}
				}

				return resultString.ToString();
			}
			return a_text;
		}
		#endregion

		#region [ Contains, Filter, Remove ]

		/// <summary>
		/// Metoda sprawdzająca czy ciąg zawiera tylko cyfry (z dowolnego języka)
		/// </summary>
		/// <param name="a_text"></param>
		/// <returns></returns>
		public static bool ContainsOnlyDigits(this string a_text)
		{
			if (!string.IsNullOrEmpty(a_text))
			{
				// char.IsDigit accepts only decimal digits from any script, while char.IsNumber
				// also accepts things like fractions and superscripts.
				return !a_text.Any(a_c => !char.IsDigit(a_c));
			}
			return false;
		}

		/// <summary>
		/// Metoda sprawdzająca czy ciąg zawiera tylko liczby (z dowolnego języka)
		/// </summary>
		/// <param name="a_text"></param>
		/// <returns></returns>
		public static bool ContainsOnlyNumbers(this string a_text)
		{
			if (!string.IsNullOrEmpty(a_text))
			{
				return !a_text.Any(a_c => !char.IsNumber(a_c));
			}
			return false;
		}

		/// <summary>
		/// Metoda sprawdzająca czy ciąg zawiera tylko litery (z dowolnego języka)
		/// </summary>
		/// <param name="a_text"></param>
		/// <returns></returns>
		public static bool ContainsOnlyLetters(this string a_text)
		{
			if (!string.IsNullOrEmpty(a_text))
			{
				return !a_text.Any(a_c => !char.IsLetter(a_c));
			}
			return false;
		}

		/// <summary>
		/// Metoda sprawdzająca czy ciąg zawiera tylko litery lub cyfry (z dowolnego języka)
		/// </summary>
		/// <param name="a_text"></param>
		/// <returns></returns>
		public static bool ContainsOnlyLettersOrDigits(this string a_text)
		{
			if (!string.IsNullOrEmpty(a_text))
			{
				return !a_text.Any(a_c => !char.IsLetterOrDigit(a_c));
			}
			return false;
		}

		/// <summary>
		/// Metoda sprawdzająca czy ciąg zawiera tylko znaki alfanumeryczne, '_' i '-' (tylko alfabet łaciński, bez uwzględnienia wielkości liter).
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_acceptOnlyUpperCase">ustawienie "true" uniemożliwi występowanie małych znaków w przekazanym ciągu.</param>
		/// <returns></returns>
		public static bool ContainsOnlyAlphaNumeric(this string a_text, bool a_acceptOnlyUpperCase)
		{
			if (!string.IsNullOrEmpty(a_text))
			{
				// With a_acceptOnlyUpperCase set, any lowercase letter makes the check fail even
				// though it would otherwise pass.
				return !a_text.Any(a_c => (!FChar.IsLatin(a_c) && !char.IsDigit(a_c) && !FChar.IsUnderscore(a_c)) || (a_acceptOnlyUpperCase && char.IsLower(a_c)));
			}
			return false;
		}

		/// <summary>
		/// Odfiltrowuje znaki, które nie spełniają wyniku predykatu przekazanego jako parametr
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_func"></param>
		/// <returns></returns>
		public static string FilterString(this string a_text, Func<char, bool> a_func)
		{
			if (!string.IsNullOrEmpty(a_text) && a_func != null)
			{
				StringBuilder sb = new StringBuilder();

				using (TextReader textReader = new StringReader(a_text))
				{
					using (TextWriter textWriter = new StringWriter(sb))
					{
						//Odczytujemy pierwszy znak
						int chup = textReader.Read();

						while (chup != -1)
						{
							char chdown = Convert.ToChar(chup);

							if (a_func(chdown))
							{
								textWriter.Write(chdown);
							}
							//Odczytujemy następny znak
							chup = textReader.Read();
						}
					}
				}
				return sb.ToString();
			}

			return a_text;
		}

		/// <summary>
		/// Usuwa z zadanego tekstu wskazane znaki
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_characters"></param>
		/// <returns></returns>
		public static string RemoveChars(this string a_text, params char[] a_characters)
		{
			// A null character list removes nothing and returns the text unchanged.
			return a_text.FilterString(a_char => a_characters == null || !a_characters.Any(a_c => a_c == a_char));
		}

		/// <summary>
		/// Zwraca z zadanego tekstu wskazane znaki
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_characters"></param>
		/// <returns></returns>
		public static string FilterChars(this string a_text, params char[] a_characters)
		{
			// A null character list keeps nothing, so the result is an empty string.
			return a_text.FilterString(a_char => a_characters != null && a_characters.Any(a_c => a_c == a_char));
		}

		/// <summary>
		/// Usuwa cyfry z zadanego tekstu
		/// </summary>
		/// <param name="a_text"></param>
		/// <returns></returns>
		public static string RemoveDigits(this string a_text)
		{
			return a_text.FilterString(a_char => !char.IsDigit(a_char));
		}

		/// <summary>
		/// Zwraca cyfry z zadanego tekstu
		/// </summary>
		/// <param name="a_text"></param>
		/// <returns></returns>
		public static string FilterDigits(this string a_text)
		{
			return a_text.FilterString(char.IsDigit);
		}

		/// <summary>
		/// Usuwa z zadanego tekstu litery (wszystkie języki alfabetu łacińskiego)
		/// </summary>
		/// <param name="a_text"></param>
		/// <returns></returns>
		public static string RemoveLetters(this string a_text)
		{
			return a_text.FilterString(a_char => !char.IsLetter(a_char));
		}

		/// <summary>
		/// Zwraca tylko litery z zadanego tekstu (wszystkie języki alfabetu łacińskiego)
		/// </summary>
		/// <param name="a_text"></param>
		/// <returns></returns>
		public static string FilterLetters(this string a_text)
		{
			return a_text.FilterString(char.IsLetter);
		}

		/// <summary>
		/// Usuwa z zadanego tekstu litery i cyfry (wszystkie języki alfabetu łacińskiego oraz pełny zakres cyfr [w tym odnośnie do regionalnych odmian cyfr UNICODE])
		/// </summary>
		/// <param name="a_text"></param>
		/// <returns></returns>
		public static string RemoveLettersAndDigits(this string a_text)
		{
			return a_text.FilterString(a_char => !char.IsLetterOrDigit(a_char));
		}

		/// <summary>
		/// Zwraca tylko litery i cyfry z zadanego tekstu (wszystkie języki alfabetu łacińskiego oraz pełny zakres cyfr [w tym odnośnie do regionalnych odmian cyfr UNICODE])
		/// </summary>
		/// <param name="a_text"></param>
		/// <returns></returns>
		public static string FilterLettersOrDigits(this string a_text)
		{
			return a_text.FilterString(char.IsLetterOrDigit);
		}

		/// <summary>
		/// Usuwa z zadanego tekstu litery (wszystkie języki alfabetu łacińskiego) oraz wskazane znaki
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_characters"></param>
		/// <returns></returns>
		public static string RemoveLettersAndChars(this string a_text, params char[] a_characters)
		{
			return a_text.FilterString(a_char => !char.IsLetter(a_char) && (a_characters == null || !a_characters.Any(a_c => a_c == a_char)));
		}

		/// <summary>
		/// Zwraca tylko litery (wszystkie języki alfabetu łacińskiego) oraz wskazane znaki
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_characters"></param>
		/// <returns></returns>
		public static string FilterLettersOrChars(this string a_text, params char[] a_characters)
		{
			return a_text.FilterString(a_char => char.IsLetter(a_char) || (a_characters != null && a_characters.Any(a_c => a_c == a_char)));
		}

		/// <summary>
		/// Usuwa z zadanego tekstu cyfry (z pełnego zakresu cyfr UNICODE) oraz wskazane znaki
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_characters"></param>
		/// <returns></returns>
		public static string RemoveDigitsAndChars(this string a_text, params char[] a_characters)
		{
			return a_text.FilterString(a_char => !char.IsDigit(a_char) && (a_characters == null || !a_characters.Any(a_c => a_c == a_char)));
		}

		/// <summary>
		/// Zwraca tylko cyfry (z pewnego zakresu cyfr UNICODE) oraz wskazane znaki
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_characters"></param>
		/// <returns></returns>
		public static string FilterDigitsOrChars(this string a_text, params char[] a_characters)
		{
			return a_text.FilterString(a_char => char.IsDigit(a_char) || (a_characters != null && a_characters.Any(a_c => a_c == a_char)));
		}

		/// <summary>
		/// Usuwa z zadanego tekstu litery (wszystkie języki alfabetu łacińskiego), cyfry (z pełnego zakresu cyfr UNICODE) oraz wskazane znaki
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_characters"></param>
		/// <returns></returns>
		public static string RemoveLettersAndDigitsAndChars(this string a_text, params char[] a_characters)
		{
			return a_text.FilterString(a_char => !char.IsLetter(a_char) && !char.IsDigit(a_char) && (a_characters == null || !a_characters.Any(a_c => a_c == a_char)));
		}

		/// <summary>
		/// Zwraca tylko litery (wszystkie języki alfabetu łacińskiego), cyfry (z pełnego zakresu cyfr UNICODE) oraz wskazane znaki
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_characters"></param>
		/// <returns></returns>
		public static string FilterLettersOrDigitsOrChars(this string a_text, params char[] a_characters)
		{
			return a_text.FilterString(a_char => char.IsLetter(a_char) || char.IsDigit(a_char) || (a_characters != null && a_characters.Any(a_c => a_c == a_char)));
		}

		/// <summary>
		/// Usuwa ze słowa z początku tekstu tekst do usunięcia jeżeli taki występuje. W przeciwnym wypadku zwraca nie zmodyfikowany tekst
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_trimText"></param>
		public static string TrimStart(this string a_text, string a_trimText)
		{
			// The comparison is culture-sensitive, so the prefix match follows the current
			// culture; the cut uses a_trimText.Length.
			if (!string.IsNullOrEmpty(a_text) && !string.IsNullOrEmpty(a_trimText) && a_text.StartsWith(a_trimText, StringComparison.CurrentCulture))
			{
				return a_text.Substring(a_trimText.Length);
			}

			return a_text;
		}

		/// <summary>
		/// Usuwa z końca słowa tekst do usunięcia jeżeli taki występuje. W przeciwnym wypadku zwraca nie zmodyfikowany tekst
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_trimText"></param>
		public static string TrimEnd(this string a_text, string a_trimText)
		{
			if (!string.IsNullOrEmpty(a_text) && !string.IsNullOrEmpty(a_trimText) && a_text.EndsWith(a_trimText, StringComparison.CurrentCulture))
			{
				return a_text.Substring(0, a_text.Length - a_trimText.Length);
			}

			return a_text;
		}
		#endregion

		/// <summary>
		/// Zamiana kodu letery polskiej z unikodu Rtf na znak
		/// </summary>
		/// <param name="a_rtfCode"></param>
		/// <returns></returns>
		[DebuggerStepThrough]
		public static char ChangePolishSpecificRtfToCharacter(this string a_rtfCode)
		{
			switch (a_rtfCode)
			{
				case @"\'a5":
					return 'Ą';
				case @"\'b9":
					return 'ą';
				case @"\'c6":
					return 'Ć';
				case @"\'e6":
					return 'ć';
				case @"\'ca":
					return 'Ę';
				case @"\'ea":
					return 'ę';
				case @"\'a3":
					return 'Ł';
				case @"\'b3":
					return 'ł';
				case @"\'d1":
					return 'Ń';
				case @"\'f1":
					return 'ń';
				case @"\'d3":
					return 'Ó';
				case @"\'f3":
					return 'ó';
				case @"\'8c":
					return 'Ś';
				case @"\'9c":
					return 'ś';
				case @"\'8f":
					return 'Ź';
				case @"\'9f":
					return 'ź';
				case @"\'af":
					return 'Ż';
				case @"\'bf":
					return 'ż';
				default:
					return default(char);
			}
		}

		/// <summary>
		/// Zlicza ile razy w tekście występuje wskazany wzorzec
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_pattern"></param>
		/// <returns></returns>
		public static int CountSubstringOccurance(this string a_text, string a_pattern)
		{
			if (!string.IsNullOrEmpty(a_text) && a_pattern != null)
			{
				// The pattern is escaped so it is matched literally; matches do not overlap, so
				// "aaaa" contains "aa" twice.
				string pattern = Regex.Escape(a_pattern);

				MatchCollection result = Regex.Matches(a_text, pattern);

				return result.Count;
			}

			return 0;
		}

		/// <summary>
		/// Podstawia zadane wartości, jednorazowo
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_pattern"></param>
		/// <param name="a_value"></param>
		/// <returns></returns>
		public static string ReplaceOnce(this string a_text, string a_pattern, string a_value)
		{
			if (a_text != null && a_pattern != null)
			{
				// Only the first match, under culture-sensitive comparison, is replaced.
				int index = a_text.IndexOf(a_pattern, StringComparison.CurrentCulture);
				if (index >= 0)
				{
					int nextIndex = index + a_pattern.Length;
					return a_text.Substring(0, index) + a_value + a_text.Substring(nextIndex);
				}
			}

			return a_text;
		}

		/// <summary>
		/// Pozwala na przetłumaczenie ciągu znaków wg wprowadzonego słownika
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_dictionary"></param>
		/// <returns></returns>
		public static string TransliterateString(this string a_text, IDictionary<string, string> a_dictionary)
		{
			if (string.IsNullOrEmpty(a_text) || a_dictionary == null || a_dictionary.Count == 0)
			{
				return a_text;
			}

			StringBuilder texts = new StringBuilder();

			foreach (string key in a_dictionary.Keys)
			{
				string pattern = Regex.Escape(key);

				// All keys are joined into one alternation; where several keys could match at the
				// same place, the earlier key in enumeration order wins, not the longest one.
				if (texts.Length == 0)
				{
					texts.Append(pattern);
				}
				else
				{
					texts.AppendFormat("|{0}", pattern);
				}
			}

			StringBuilder s = new StringBuilder();
			int n = 0;
			for (Match m = Regex.Match(a_text, texts.ToString()); m.Success; m = m.NextMatch())
			{
				s.Append(a_text.Substring(n, m.Index - n));

				// m.Value is an exact key text, so the dictionary lookup finds the same key that
				// matched.
				s.Append(a_dictionary[m.Value]);

				n = m.Index + m.Value.Length;
			}
			s.Append(a_text.Substring(n));
			string result = s.ToString();

			return result;
		}

		/// <summary>
		/// Metoda zwraca wyrażenie składające się z liter dostarczonego tekstu oraz znaków z w pełni skonfigurowalnej tablicy parametrów dodatkowych. 
		/// Jako pierwszy parametr należy podać pozycję znaku od której będzie prowadzone odczytywanie tekstu. 
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_startIndex"></param>
		/// <param name="a_characters"></param>
		/// <returns></returns>
		public static string ReadWord(this string a_text, int a_startIndex, params char[] a_characters)
		{
			if (!string.IsNullOrEmpty(a_text))
			{
				// a_startIndex must lie within the text, otherwise Substring throws.
				return a_text.Substring(a_startIndex).FilterLettersOrChars(a_characters);
			}
			return a_text;
		}

		/// <summary>
		/// Wycięcie tekstu od startIndex i o długości length (z ewentualnym ucięciem do końca tekstu)
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_startIndex"></param>
		/// <param name="a_length"></param>
		/// <remarks>Jeżeli startIndex mniejsze od zera, pobrany jest tekst od 0 do length</remarks>
		public static string SafeSubstring(this string a_text, int a_startIndex, int a_length)
		{
			if (string.IsNullOrEmpty(a_text))
			{
				return a_text;
			}

			// A negative length or a start beyond the end gives an empty string.
			if (a_length < 0 || a_startIndex >= a_text.Length)
			{
				return string.Empty;
			}

			if (a_startIndex < 0)
			{
				// A negative start is treated as 0, so only the first a_length characters are
				// kept.
				return a_length <= a_text.Length ? a_text.Substring(0, a_length) : a_text;
			}

			return a_startIndex + a_length <= a_text.Length ? a_text.Substring(a_startIndex, a_length) : a_text.Substring(a_startIndex);
		}

		/// <summary>
		/// Rzutuje obiekt na ciąg znaków
		/// </summary>
		/// <param name="a_value"></param>
		/// <returns></returns>
		public static string ToString(object a_value)
		{
			return a_value != null ? a_value.ToString() : string.Empty;
		}

		/// <summary>
		/// Rzutuje obiekt na ciąg znaków
		/// </summary>
		/// <param name="a_value">Obiekt do konwersji.</param>
		/// <param name="a_trim">Czy wartość wynikowa ma być przycięta.</param>
		/// <returns></returns>
		public static string ReadString(object a_value, bool a_trim)
		{
			return !a_trim ? ToString(a_value) : ToString(a_value).Trim();
		}

		/// <summary>
		/// Uwuwa hasło z tekstu
		/// </summary>
		/// <returns></returns>
		public static string RemovePassword(string a_input)
		{
			if (!string.IsNullOrEmpty(a_input))
			{
				// Only the first "password=" or "pwd=" entry is matched; its value up to the next
				// ';' is removed, but the key and '=' stay, as in "pwd=" in a connection string.
				Regex regex = new Regex("(^|;)\\s*p(assword|wd)\\s*=\\s*(?'PASSWORD'[^;]*)", RegexOptions.IgnoreCase);
				Match match = regex.Match(a_input);

				if (match.Success)
				{
					Group password_grp = match.Groups["PASSWORD"];
					return a_input.Substring(0, password_grp.Index) + a_input.Substring(password_grp.Index + password_grp.Length);
				}
			}
			return a_input;
		}

		/// <summary>
		/// Porównuje formaty wersji 1.22.33.444
		/// <para>Zwraca 1 jeżeli pierwsza jest wyższa, 0 jeżeli równa, -1 jeżeli mniejsza</para>
		/// </summary>
		/// <param name="a_firstVersion"></param>
		/// <param name="a_secondVersion"></param>
		public static int CompareTextVersion(string a_firstVersion, string a_secondVersion)
		{
			Regex regex = new Regex(@"^\d+\.\d+\.\d+\.\d+$");

			if (string.IsNullOrEmpty(a_firstVersion) || !regex.Match(a_firstVersion).Success || string.IsNullOrEmpty(a_secondVersion) || !regex.Match(a_secondVersion).Success)
			{
				throw new ArgumentException("Jedna lub obje z wersji mają nieprawidłowy format");
			}

			string[] firstArray = a_firstVersion.Split('.');
			string[] secondArray = a_secondVersion.Split('.');

			for (byte byteInd = 0; byteInd < 4; byteInd++)
			{
				// A part longer than int allows passes the regex but makes int.Parse throw an
				// OverflowException.
				int first = int.Parse(firstArray[byteInd]);
				int second = int.Parse(secondArray[byteInd]);

				if (first > second)
				{
					return 1;
				}

				if (first < second)
				{
					return -1;
				}
			}

			return 0;
		}

		/// <summary>
		/// Metoda pozwalająca na zawinięcie zadanego tekstu do dowolnej wielkości;
		/// dzieli linie opierając sięna omijaniu spacji i tabulatorów. 
		/// <para>Metoda została stworzona w celu pokazania użytkownikowi logów na szerszym oknie.</para>
		/// </summary>
		/// <param name="a_textLine"></param>
		/// <param name="a_maxLineLength">Maksymalna ilość znaków dopuszczona w linii</param>
		/// <returns></returns>
		public static string DivideLongLine(string a_textLine, int a_maxLineLength)
		{
			if (string.IsNullOrEmpty(a_textLine) || a_textLine.Length < a_maxLineLength)
			{
				return a_textLine;
			}

			// Each space and each tab is a split point, so tabs become spaces in the output, and a
			// single word longer than the limit stays unbroken on its own line.
			string[] arrayLines = a_textLine.Split(new[] { ' ', '\t' });

			StringBuilder result = new StringBuilder();
			using (StringWriter writer = new StringWriter(result))
			{
				int lineCounter = 0;

				foreach (string line in arrayLines)
				{
					if (lineCounter == 0)
					{
						writer.Write(line);
						lineCounter = line.Length;
					}
					else
					{
						// The +1 counts the space that would come before the word.
						lineCounter += line.Length + 1;

						if (lineCounter <= a_maxLineLength)
						{
							writer.Write(' ');
						}
						else
						{
							writer.Write('\n');
							lineCounter = line.Length;
						}

						writer.Write(line);
					}
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Metoda pozwalająca na zawinięcie zadanego tekstu do dowolnej wielkości;
		/// <para>Metoda została stworzona w celu pokazania użytkownikowi logów na szerszym oknie.</para>
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_maxLineLength">Maksymalna ilość znaków dopuszczona w linii</param>
		/// <returns></returns>
		public static string DivideLongLines(string a_text, int a_maxLineLength)
		{
			if (string.IsNullOrEmpty(a_text))
			{
				return a_text;
			}

			StringBuilder result = new StringBuilder();

			foreach (var line in a_text.Split(new[] { '\n' }))
			{
				result.Append(DivideLongLine(line, a_maxLineLength));
				result.Append('\n');
			}

			// TrimEnd removes the last '\n' added by the loop, but also any trailing whitespace
			// from the original text.
			return result.ToString().TrimEnd();
		}

		/// <summary>
		/// Generuje z nazwy identyfikatora ciąg znaków zapisany w formacie danych prezentacyjnych.
		/// </summary>
		/// <param name="a_idetificatorName"></param>
		/// <param name="a_cutPrefix"></param>
		/// <returns>Przykładowo ABC to Abc, ABC_DEF to AbcDef</returns>
		public static string GetNameFromIdentifier(string a_idetificatorName, bool a_cutPrefix)
		{
			if (string.IsNullOrEmpty(a_idetificatorName))
			{
				return a_idetificatorName;
			}

			// Only uppercase letters and underscores are accepted; an empty first segment lets
			// "_XXX" pass.
			string pattern = "^[A-Z]*(_[A-Z]+)*$";

			if (Regex.IsMatch(a_idetificatorName, pattern))
			{
				var result = new StringBuilder();

				var nameCharsList = a_idetificatorName.Split('_').ToList();
				if (a_cutPrefix)
				{
					// With a_cutPrefix the first segment is dropped; for "_ABC" this is the empty
					// one, so the result is still "Abc".
					nameCharsList.RemoveAt(0);
				}

				foreach (var item in nameCharsList)
				{
					if (!string.IsNullOrEmpty(item))
					{
						result.Append(item.Substring(0, 1).ToUpper(CultureInfo.CurrentCulture));
						result.Append(item.Substring(1).ToLower(CultureInfo.CurrentCulture));
					}
				}

				return result.ToString();
			}
			throw new FormatException("Format idetyfikatora powinien wyglądać: np. _XXX_XXX lub XX_XX_XXX");
		}

		/// <summary> Metoda sprawdza, czy ciąg jest liczbą naturalną (wliczając zero). </summary>
		public static bool IsNatural(this string a_number)
		{
			return a_number.ContainsOnlyDigits();
		}

		/// <summary> Metoda sprawdza, czy ciąg jest liczbą naturalną dodatnią (nie wliczając zera). </summary>
		public static bool IsNaturalPositiveNumber(this string a_number)
		{
			// Leading zeros are allowed as long as at least one non-zero digit follows: "007"
			// passes, "000" fails.
			return CheckRegex(a_number, "^0*[1-9][0-9]*$");
		}

		/// <summary>
		/// Metoda sprawdza, czy podany ciąg znaków zawiera pełną cenę (złotówki oskładają z co najmniej jednej cyfry,
		/// po której może ale nie musi wystąpić separator dziesiętny, za każdym razem po jego wystąpieniu musi występować co najmniej jedna cyfra)
		/// </summary>
		public static bool CheckFullPrice(this string a_price)
		{
			return CheckRegex(a_price, @"^\d+([,.]\d+)?$");
		}

		/// <summary>
		/// Metoda sprawdza, czy podany ciąg znaków zawiera wyłącznie cyfry z co najwyżej jednym separatorem dziesiętnym.
		/// </summary>
		/// <param name="a_price">Cena.</param>
		/// <returns></returns>
		public static bool CheckPrice(this string a_price)
		{
			// Every part is optional, so a lone "," or "." also passes; the empty string is
			// rejected by CheckRegex.
			return CheckRegex(a_price, @"^\d*[,.]?\d*$");
		}

		/// <summary>
		/// Metoda pozwalająca na uzyskanie formy ilościowej nazwy na podstawie ilości obiektu
		/// użycie: 
		/// FString.NounFormForQuantity(9,"obiekt","obiekty","obiektów") => obiektów
		/// FString.NounFormForQuantity(19,"obiekt","obiekty","obiektów") => obiektów
		/// FString.NounFormForQuantity(2,"obiekt","obiekty","obiektów") => obiekty
		/// FString.NounFormForQuantity(21,"obiekt","obiekty","obiektów") => obiektów
		/// FString.NounFormForQuantity(1,"obiekt","obiekty","obiektów") => obiekt
		/// </summary>
		/// <param name="a_quantity">Ilość obiektu</param>
		/// <param name="a_nounFor1">Mianownik l. poj. np. Wniosek</param>
		/// <param name="a_nounFor2">Dopełniacz dla l. poj. np. Wniosku oraz mianownik l. mn np. Wnioski</param>
		/// <param name="a_nounFor5">Dopełniacz dla l. mn np. Wniosków</param>
		/// <returns></returns>
		public static string NounFormForQuantity(int a_quantity, string a_nounFor1, string a_nounFor2, string a_nounFor5)
		{
			if (a_quantity == 1)
			{
				return a_nounFor1;
			}
			// Two is for endings 2-4 except 12-14, so 22 gives the second form and 12 the fifth;
			// since 21 has ending 1 it gives the fifth form, and only exactly 1 gives the first.
			return (a_quantity % 10 >= 2) && (a_quantity % 10 <= 4) && ((a_quantity % 100 <= 10) || (a_quantity % 100 >= 20))
					? a_nounFor2
					: a_nounFor5;
		}

		public static string FormatString(this string a_text)
		{
			return FormatString(a_text, "(brak)");
		}

		/// <summary>
		/// Formatowanie ciągu znaków do wyświetlania w systemie. Jeżeli ciąg znaków null lub pusty, to zwraca a_blankValue
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_blankValue"></param>
		/// <returns></returns>
		public static string FormatString(this string a_text, string a_blankValue)
		{
			return string.IsNullOrEmpty(a_text) ? a_blankValue : a_text;
		}

		public static string FormatStringBR(this string a_text)
		{
			return FormatStringBR(a_text, "(brak)");
		}

		/// <summary>
		/// Formatowanie ciągu znaków do wyświetlania w systemie i zamiana separatorów nowego wiersza na html. Jeżeli ciąg znaków null lub pusty, to zwraca a_blankValue
		/// </summary>
		/// <param name="a_text"></param>
		/// <param name="a_blankValue"></param>
		/// <returns></returns>
		public static string FormatStringBR(this string a_text, string a_blankValue)
		{
			return string.IsNullOrEmpty(a_text) ? a_blankValue : a_text.Replace("\n", "<br />");
		}
	}
}

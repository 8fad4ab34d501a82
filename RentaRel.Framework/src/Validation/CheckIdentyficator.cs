/*
 * Validates Polish and international identifiers: identity card numbers, PESEL, NIP, REGON, ISBN,
 * ISMN, ISSN, EAN codes, plus phone, e-mail and postcode formats. Most checksum methods share one
 * shape: match a regex, strip hyphens where allowed, multiply each digit by a weight, and compare
 * a remainder with the check digit whose weight is 0. The PESEL helpers validate first and then
 * read the birth date or sex from fixed positions, throwing ArgumentException when validation
 * fails. Obsolete methods at the end only forward to FString extensions, SuMath or CheckBank.
 */
using System;
using System.Text.RegularExpressions;
using RentaRel.Framework.Validation.Format;

namespace RentaRel.Framework.Validation
{
	/// <summary>
	/// Klasa pozwalająca zweryfikować poprawność różnych identyfikatorów.
	/// </summary>
	public static class CheckIdentyficator
	{
		public static bool CheckIdentityCard(string a_identityNumber)
		{
            // patern: AAA999999
            if ((!string.IsNullOrEmpty(a_identityNumber)) && Regex.IsMatch(a_identityNumber,@"^[A-Z]{3}\d{6}$"))
			{
				// The fourth character is the check digit, so it gets weight 0.
				int[] weights = {7, 3, 1, 0, 7, 3, 1, 7, 3};
				// The letter positions start at 10 so that 'A' counts as 10 through 'Z' as 35 once
				// the character offset is added.
				int[] digits = {10, 10, 10, 0, 0, 0, 0, 0, 0};

				int addup = 0;
				for (int i = 0; i < weights.Length; i++)
				{
					// Letters are measured from 'A' and digits from '0'.
					char source = ((i < 3) ? 'A' : '0');
					digits[i] += a_identityNumber[i] - source;
					addup += digits[i] * weights[i];
				}

				// Example: "ABA300000" gives 10*7 + 11*3 + 10*1 = 113, so 113 % 10 = 3 matches the
				// fourth character.
				return digits[3] == addup % 10;
			}

			return false;
		}

        public static bool CheckPolishPassport(string a_pasportNumber)
        {
            // Checks format only: two letters and seven digits, with no checksum.
            return a_pasportNumber.CheckRegex(@"^[A-Z]{2}\d{7}$");
        }

        public static bool CheckRegistration(string a_registrationNumber)
        {
            // Three accepted shapes: three letters, two letters, or no letters, each followed by
            // seven digits.
            return a_registrationNumber.CheckRegex(@"^[A-Z]{3}\d{7}$|^[A-Z]{2}\d{7}$|^\d{7}$");
        }

        public static bool CheckPesel(string a_pesel)
        {
            if ((!string.IsNullOrEmpty(a_pesel)) && Regex.IsMatch(a_pesel, @"^\d{11}$"))
            {
                // The eleventh digit is the check digit and has weight 0.
                int[] weights = {9, 7, 3, 1, 9, 7, 3, 1, 9, 7, 0};
                int[] digits = new int[11];

                int addup = 0;
                for (int i = 0; i < weights.Length; i++)
                {
                    digits[i] = a_pesel[i] - '0';
                    addup += digits[i] * weights[i];
                }

                // Valid when the last digit equals the weighted sum of the first ten, modulo 10.
                return (digits[10] == addup % 10);
            }

            return false;
        }

        public static bool CheckEkz(string a_ekz)
        {
            // Checks format only, with no checksum.
            return a_ekz.CheckRegex(@"^Z\d{4}[A-Z]{2}\d{5}$");
        }

		public static bool CheckNip(string a_nip)
		{
			// patterns: xxxxxxxxxx or xxx-xxx-xx-xx or xxx-xx-xx-xxx
            if ((!string.IsNullOrEmpty(a_nip)) && Regex.IsMatch(a_nip, @"^\d{10}$|^\d{3}-\d{3}-\d{2}-\d{2}$|^\d{3}-\d{2}-\d{2}-\d{3}$"))
			{
                // Both hyphenated layouts hold ten digits, so removing hyphens always leaves ten
                // characters for the loop.
                string digitsOfNip = a_nip.Replace("-", string.Empty);
				int[] fact = {6, 5, 7, 2, 3, 4, 5, 6, 7, 0};
				int[] digits = new int[10];

				int addup = 0;
				for (int i = 0; i < fact.Length; i++)
				{
					digits[i] = digitsOfNip[i] - '0';
					addup += digits[i] * fact[i];
				}
		
				// Modulo 11 can give 10, which no single digit equals, so such numbers are
				// rejected.
				return digits[9] == addup % 11;
			}

			return false;
		}

		public static bool CheckRegon79(string a_regon)
		{
            // pattern: xxxxxxx lub xxxxxxxxx
            if ((!string.IsNullOrEmpty(a_regon)) && Regex.IsMatch(a_regon, @"^\d{7}$|^\d{9}$"))
			{
                // transform input regon: if length equal 7 then put two zero on front
                string inputRegon = a_regon.Length == 7 ? @"00" + a_regon : a_regon;

		        int[] weights = {8, 9, 2, 3, 4, 5, 6, 7, 0};
				int[] digits = new int[9];

				int addup = 0;
				for (int i = 0; i < weights.Length; i++)
				{
					digits[i] = inputRegon[i] - '0';
					addup += digits[i] * weights[i];
				}

                int moduloAddup = addup % 11;

                // A remainder of 10 is taken as check digit 0.
                return digits[8] == (moduloAddup == 10 ? 0 : moduloAddup);
			}

			return false;
		}

		public static bool CheckRegon14(string a_regon)
		{
            // pattern: xxxxxxxxxxxxxx
            if ((!string.IsNullOrEmpty(a_regon)) && Regex.IsMatch(a_regon, @"^\d{14}$"))
			{
				// Weights of 0 sit on the fifth and last positions, so neither affects the sum.
				int[] weights = {2, 4, 8, 5, 0, 9, 7, 3, 6, 1, 2, 4, 8, 0};
				int[] digits = new int[14];

				int addup = 0;
				for (int i = 0; i < weights.Length; i++)
				{
					digits[i] = a_regon[i] - '0';
					addup += digits[i] * weights[i];
				}
				int moduloAddup = addup % 11;

				return digits[13] == (moduloAddup == 10 ? 0 : moduloAddup);
			}

			return false;
		}

		public static bool CheckRegon(string a_regon)
		{
			if (!string.IsNullOrEmpty(a_regon))
			{
				if (a_regon.Length == 14)
				{
					string tempRegon9part = a_regon.Substring(0, 9);

					// A 14-digit number ending in five zeros is judged only by its nine-digit
					// prefix.
					if (a_regon.EndsWith(@"00000", StringComparison.CurrentCulture))
						return CheckRegon79(tempRegon9part);

					// Otherwise the nine-digit prefix and the full fourteen-digit number must both
					// pass.
					return CheckRegon79(tempRegon9part) && CheckRegon14(a_regon);
				}

				// Any other length goes to the 7/9-digit check, which rejects everything except
				// those two lengths.
				return CheckRegon79(a_regon);
			}

			return false;
		}

		public static bool CheckIsbn(string a_isbn)
		{
			if (!string.IsNullOrEmpty(a_isbn))
			{
                // patterns: xx-xxx-xxxxx-x lub xxxxxxxxxx
				string pattern = a_isbn.Length == 13 ? @"^\d+-\d+-\d+-[\d|X]$" : @"^\d{9}[\d|X]$";
				if (Regex.IsMatch(a_isbn, pattern))
				{
					// Three hyphens in 13 characters leave exactly ten characters after removal.
					string digitsOfIsbn = a_isbn.Replace("-", string.Empty);
					int[] weights = {10, 9, 8, 7, 6, 5, 4, 3, 2, 0};
					int[] digits = new int[10];

					int addup = 0;
					for (int i = 0; i < weights.Length; i++)
					{
						char ch = digitsOfIsbn[i];
						// 'X' counts as 10, as the check position allows.
						digits[i] = (ch == 'X') ? 10 : ch - '0';
						addup += digits[i] * weights[i];
					}

					// Example: 0-306-40615-2 sums to 130, 130 % 11 = 9, and 11 - 9 = 2 matches the
					// last digit. A result of 11 means check digit 0.
					int moduloAddup = 11 - addup % 11;

					return digits[9] == ((moduloAddup == 11) ? 0 : moduloAddup);
				}
			}

			return false;
		}

		public static bool CheckIsmn(string a_ismn)
		{
            // patterns: Mxxxxxxxxx lub Mxxxxxxx-x-x
            if ((!string.IsNullOrEmpty(a_ismn)) && Regex.IsMatch(a_ismn, @"^M\d{9}$|^M\d{7}-\d-\d$"))
			{
			    // Both accepted layouts leave 'M' followed by nine digits once hyphens are
			    // removed.
			    string digitsOfIsbn = a_ismn.Replace("-", string.Empty);
				int[] weights = {3, 1, 3, 1, 3, 1, 3, 1, 3, 0};
				int[] digits = new int[10];

				int addup = 0;
				for (int i = 0; i < weights.Length; i++)
				{
					char ch = digitsOfIsbn[i];
					// The leading 'M' is scored as 3 and, with weight 3, always adds 9.
					digits[i] = (ch == 'M') ? 3 : ch - '0';
					addup += digits[i] * weights[i];
				}

				// The check digit is what brings the sum up to a multiple of 10; a result of 10
				// means 0.
				int moduloAddup = 10 - addup % 10;

				return digits[9] == ((moduloAddup == 10) ? 0 : moduloAddup);
			}

			return false;
		}

		public static bool CheckIssn(string a_issn)
		{
            // patterns: xxxx-xxxX lub xxxxxxxX 
            if ((!string.IsNullOrEmpty(a_issn)) && Regex.IsMatch(a_issn, @"^\d{4}-\d{3}[\d|X]$|^\d{7}[\d|X]$"))
			{
                // Both layouts leave eight characters after hyphens are removed.
                string digitsOfIssn = a_issn.Replace("-", string.Empty);
				int[] weights = {8, 7, 6, 5, 4, 3, 2, 0};
				int[] digits = new int[8];

				int addup = 0;
				for (int i = 0; i < weights.Length; i++)
				{
					char ch = digitsOfIssn[i];
					digits[i] = (ch == 'X') ? 10 : ch - '0';
					addup += digits[i] * weights[i];
				}

				// Example: 0378-5955 sums to 160, 160 % 11 = 6, and 11 - 6 = 5 matches the last
				// digit.
				int moduloAddup = 11 - addup % 11;

				return digits[7] == ((moduloAddup == 11) ? 0 : moduloAddup);
			}

			return false;
		}

		public static bool CheckEan13(string a_ean)
		{
            // pattern: xxxxxxxxxxxxx
            if ((!string.IsNullOrEmpty(a_ean)) && Regex.IsMatch(a_ean, @"^\d{13}$"))
			{
		        // The first twelve digits alternate weights 1 and 3, and the thirteenth is the
		        // check digit.
		        int[] weights = {1, 3, 1, 3, 1, 3, 1, 3, 1, 3, 1, 3, 0};
				int[] digits = new int[13];

				int addup = 0;
				for (int i = 0; i < weights.Length; i++)
				{
					digits[i] = a_ean[i] - '0';
					addup += digits[i] * weights[i];
				}

				// Example: 4006381333931 sums to 89, and 10 - 9 = 1 matches the last digit. A
				// result of 10 means 0.
				int moduloAddup = 10 - addup % 10;

				return digits[12] == ((moduloAddup == 10) ? 0 : moduloAddup);
			}

			return false;
		}

		public static bool CheckEan8(string a_ean)
		{
            // pattern: xxxxxxxx
            if ((!string.IsNullOrEmpty(a_ean)) && Regex.IsMatch(a_ean, @"^\d{8}$"))
			{
				// Weights start with 3, unlike EAN-13, and the eighth digit is the check digit.
				int[] weights = {3, 1, 3, 1, 3, 1, 3, 0};
				int[] digits = new int[8];

				int addup = 0;
				for (int i = 0; i < weights.Length; i++)
				{
					digits[i] = a_ean[i] - '0';
					addup += digits[i] * weights[i];
				}

				int moduloAddup = 10 - addup % 10;

				return digits[7] == ((moduloAddup == 10) ? 0 : moduloAddup);
			}

			return false;
		}

        public static bool CheckPhone(string a_phoneNumber)
		{
            // Optional leading plus, then digits, parentheses, hyphens and spaces. \Z also allows
            // one trailing newline.
            return a_phoneNumber.CheckRegex(@"^\+?[0-9()\- ]+\Z");
        }

		public static bool CheckPhones(string a_phoneNumbers)
		{
            // Several numbers in the CheckPhone format, separated by semicolons with optional
            // spaces after each semicolon.
            return a_phoneNumbers.CheckRegex(@"^\+?[0-9()\- ]+(; *\+?[0-9()\- ]+)*\Z");
		}

		public static bool CheckEmail(string a_email)
		{
            // Word characters joined by single '-', '+' or '.' before the '@', and a domain with
            // at least one dot.
            return a_email.CheckRegex(@"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$");
		}

		public static bool CheckPolishZipCode(string a_zipCode)
		{
			return a_zipCode.CheckRegex(@"^\d{2}-\d{3}$");
		}

        /// <summary>
        /// Metoda zwracająca date urodzenia na podstawie numeru PESEL.
        /// </summary>
        /// <param name="a_pesel">numer pesel</param>
        /// <returns>Metoda zwraca datę urodzenia.</returns>
        /// <exception cref="ArgumentException">Metoda wyrzuca wyjątek gdy numer pesel nie przeszedł poprawnej weryfikacji w metodzie CheckPesel.</exception>
        public static DateTime PeselToBirthDate(string a_pesel)
        {
            if (CheckPesel(a_pesel))
            {
                // digits - source: http://pl.wikipedia.org/wiki/PESEL#Konstrukcja
                string year = a_pesel.Substring(0, 2);
                // The two month digits also encode the century, so they are parsed as a number
                // before the century is chosen.
                int month = System.Convert.ToInt32(a_pesel.Substring(2, 2));
                string day = a_pesel.Substring(4, 2);

                // century - source: http://pl.wikipedia.org/wiki/PESEL#Osoby_urodzone_przed_1900_r
                string century;
                // Month offsets select the century: 1-12 gives 1900s, +20 gives 2000s, +40 gives
                // 2100s, +60 gives 2200s, and 80 or more gives 1800s. For example, month 25 gives
                // "20" plus the year.
                if (month < 20)
                    century = "19" + year;
                else if (month < 40)
                    century = "20" + year;
                else if (month < 60)
                    century = "21" + year;
                else if (month < 80)
                    century = "22" + year;
                else
                    century = "18" + year;

                // month - source: http://pl.wikipedia.org/wiki/PESEL#Osoby_urodzone_przed_1900_r
                month = month % 20;

                // create dateOfBirth
                DateTime dateOfBirth;
                // If the assembled yyyyMMdd text is not read as a date, control falls through to
                // the exception below.
                if (FDateTime.TryReadDtmYYYYMMDD(string.Format(@"{0}{1}{2}", century, month.ToString(@"D2"), day), out dateOfBirth))
                    return dateOfBirth;
            }

            throw new ArgumentException("Numer PESEL jest nieprawidłowy.");
        }

        public static bool PeselIsMale(string a_pesel)
        {
            if (CheckPesel(a_pesel))
            {
                // Source: http://www.pesel.pl/index.php/zasady-nadawania
                return ((a_pesel[9] - '0') % 2) == 1;
            }
            else
            {
                throw new ArgumentException("Numer PESEL jest nieprawidłowy.");
            }
        }

        public static bool PeselIsFemale(string a_pesel)
        {
            if (CheckPesel(a_pesel))
            {
                // Source: http://www.pesel.pl/index.php/zasady-nadawania
                return ((a_pesel[9] - '0') % 2) == 0;
            }
            else
            {
                throw new ArgumentException("Numer PESEL jest nieprawidłowy.");
            }
        }

        #region metody przestarzałe
        [Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.CheckRegex(string, string)")]
        public static bool CheckRegex(string a_input, string a_pattern)
        {
            // Forwards unchanged to the FString extension method.
            return a_input.CheckRegex(a_pattern);
        }

        [Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.IsNatural(string)")]
		public static bool CheckNumber(string a_number)
		{
			return a_number.ContainsOnlyDigits();
		}

        [Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.IsNaturalPositiveNumber(string)")]
		public static bool CheckNaturalPositiveNumber(string a_number)
		{
            return a_number.IsNaturalPositiveNumber();
		}

        [Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.CheckFullPrice(string)")]
		public static bool CheckFullPrice(string a_price)
		{
            return a_price.CheckFullPrice();
		}

        [Obsolete("Należy używać funkcji RentaRel.Framework.Validation.Format.FString.CheckPrice(string)")]
        public static bool CheckPrice(string a_price)
        {
            return a_price.CheckPrice();
        }

        [Obsolete("Należy używać funkcji RentaRel.Framework.Validation.SuMath.ModAnyNumber(string, int)")]
        public static int ModAnyNumber(string a_number, int a_modulo)
		{
		    return SuMath.ModAnyNumber(a_number, a_modulo);
		}

        [Obsolete("Należy używać funkcji RentaRel.Framework.Validation.CheckBank.CheckBankNumber(string)")]
        public static bool CheckBank(string a_bankNumber)
        {
            // The full namespace is needed because, inside this class, the name CheckBank would
            // bind to this method rather than the class.
            return RentaRel.Framework.Validation.CheckBank.CheckBankNumber(a_bankNumber);
        }

        [Obsolete("Należy używać funkcji RentaRel.Framework.Validation.CheckBank.CheckCreditCard(string, string)")]
        public static bool CheckCreditCard(string a_creditCardNumber, string a_pattern)
        {
            return RentaRel.Framework.Validation.CheckBank.CheckCreditCard(a_creditCardNumber, a_pattern);
        }

        [Obsolete("Należy używać funkcji RentaRel.Framework.Validation.CheckBank.CheckCreditCardStandard(string)")]
        public static bool CheckCreditCardStandard(string a_creditCardNumber)
        {
            return RentaRel.Framework.Validation.CheckBank.CheckCreditCardStandard(a_creditCardNumber);
        }

        [Obsolete("Należy używać funkcji RentaRel.Framework.Validation.CheckBank.CheckCreditCardSpecyfic(string)")]
        public static bool CheckCreditCardSpecyfic(string a_creditCardNumber)
        {
            return RentaRel.Framework.Validation.CheckBank.CheckCreditCardSpecyfic(a_creditCardNumber);
        }

        [Obsolete("Należy używać funkcji RentaRel.Framework.Validation.CheckBank.CheckIbanFormat(string)")]
        public static bool CheckIbanFormat(string a_iban)
        {
            return RentaRel.Framework.Validation.CheckBank.CheckIbanFormat(a_iban);
        }

        [Obsolete("Należy używać funkcji RentaRel.Framework.Validation.CheckBank.CheckIban(string)")]
        public static bool CheckIban(string a_iban)
        {
            return RentaRel.Framework.Validation.CheckBank.CheckIban(a_iban);
        }

        [Obsolete("Należy używać funkcji RentaRel.Framework.Validation.CheckBank.CheckIbanPl(string)")]
        public static bool CheckIbanPl(string a_ibanPl)
        {
            return RentaRel.Framework.Validation.CheckBank.CheckIbanPl(a_ibanPl);
        }

        [Obsolete("Należy używać funkcji RentaRel.Framework.Validation.CheckBank.CheckNrb(string)")]
        public static bool CheckNrb(string a_nrb)
        {
            return RentaRel.Framework.Validation.CheckBank.CheckNrb(a_nrb);
        }

        [Obsolete("Należy używać funkcji RentaRel.Framework.Validation.CheckBank.GenerateChecksumIban(string, out int)")]
        public static int GenerateChecksumIban(string a_iban, out int a_actualChecksum)
        {
            return RentaRel.Framework.Validation.CheckBank.GenerateChecksumIban(a_iban, out a_actualChecksum);
        }

        [Obsolete("Należy używać funkcji RentaRel.Framework.Validation.CheckBank.GenerateChecksumNrb(string, out int)")]
        public static int GenerateChecksumNrb(string a_nrb, out int a_actualChecksum)
        {
            return RentaRel.Framework.Validation.CheckBank.GenerateChecksumNrb(a_nrb, out a_actualChecksum);
        }

        [Obsolete("Należy używać funkcji RentaRel.Framework.Validation.CheckBank.GenerateChecksumNrb(string)")]
        public static int GenerateChecksumNrb(string a_nrbWithoutChecksum)
        {
            return RentaRel.Framework.Validation.CheckBank.GenerateChecksumNrb(a_nrbWithoutChecksum);
        }
        #endregion
    }
}

/*
 * Validates bank-related identifiers (BIC codes, an eight-digit bank number, IBANs, 26-digit NRB
 * numbers and card numbers) and computes IBAN and NRB check digits. Some checks match a regular
 * expression and then run a weighted digit sum. The IBAN and NRB paths move the check digits to
 * the end, turn letters into digits with ConvertCharsToDigits, and pass the digit string to
 * SuMath.ModAnyNumber with modulus 97. Validators report rejected input as false, while the
 * checksum generators throw ArgumentException.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using RentaRel.Framework.Validation.Format;

namespace RentaRel.Framework.Validation
{
    /// <summary>
    /// Klasa pozwalająca zweryfikować poprawność danych bankowych m.in. numer BIC, numer banku, IBAN,
    /// NRB, numer karty kredytowej.
    /// </summary>
    public static class CheckBank
    {
        public static bool CheckBicNumber(string a_bic)
        {
            // Accepts six letters and two letters or digits, with an optional three-character
            // branch part, so only 8- or 11-character codes pass.
            return a_bic.CheckRegex("^[A-Z]{6}[A-Z0-9]{2}([A-Z0-9]{3})?$");
        }

        public static bool IsBankPl(string a_bic)
        {
            // The && short-circuit runs Substring only after the format check has guaranteed at
            // least eight characters; characters 4 and 5 are compared with "PL".
            return CheckBicNumber(a_bic) && a_bic.Substring(4, 2) == "PL";
        }

        public static bool CheckBankNumber(string a_bankNumber)
        {
            if ((!string.IsNullOrEmpty(a_bankNumber)) && Regex.IsMatch(a_bankNumber, @"^\d{8}$"))
            {
                // The last weight is 0, so the check digit itself adds nothing to the sum it is
                // compared with.
                int[] weights = {7, 1, 3, 9, 7, 11, 3, 0 };
                int[] digits = new int[8];

                int addup = 0;
                for (int i = 0; i < weights.Length; i++)
                {
                    digits[i] = a_bankNumber[i] - '0';
                    addup += digits[i] * weights[i];
                }

                // Valid when the eighth digit equals the weighted sum of the first seven, modulo
                // 10.
                return digits[7] == addup % 10;
            }

            return false;
        }

        public static bool CheckCreditCard(string a_creditCardNumber, string a_pattern)
        {
            if (! a_creditCardNumber.CheckRegex(a_pattern))
                return false;

            // The weight table has 16 entries, so longer numbers are rejected even if the caller's
            // pattern allowed them.
            if (a_creditCardNumber.Length > 16)
                return false;

            // Calculate
            int[] weights = { 2, 1, 2, 1, 2, 1, 2, 1, 2, 1, 2, 1, 2, 1, 2, 1 };
            int[] digits = new int[16];
            // Right-aligns the digits against the weights so the last digit always gets weight 1,
            // whatever the length.
            int offset = weights.Length - a_creditCardNumber.Length;

            int addup = 0;
            for (int i = 0; i < a_creditCardNumber.Length; i++)
            {
                digits[i] = a_creditCardNumber[i] - '0';
                int res = digits[i] * weights[i + offset];

                // A doubled digit is at most 18, so adding (res % 10) + 1 equals the sum of its
                // two digits, e.g. 7*2=14 gives 4+1=5.
                if (res >= 10)      // Number with two digits
                    addup += (res % 10) + 1; // First add modulo 10, second add carried 1 to result
                else                // Number with one digit
                    addup += res;
            }

            // Example: "4111111111111111" gives 8 from the doubled 4, 14 from seven doubled 1s and
            // 8 from eight single 1s, 30 in total, so it is valid.
            return (addup % 10) == 0;
        }

        public static bool CheckCreditCardStandard(string a_creditCardNumber)
        {
            return CheckCreditCard(a_creditCardNumber, @"^\d{13,16}$");
        }

        public static bool CheckCreditCardSpecyfic(string a_creditCardNumber)
        {
            // Leading-digit and length alternatives narrow which card numbers reach the digit-sum
            // check.
            return CheckCreditCard(a_creditCardNumber, @"^4\d{12,15}$|^5(1|2|3|4|5)\d{14}$|^3(4|7)\d{13}$|^3(0|6|8)\d{12}$|^(3088|3096|3112|3158|3337|3528)\d{12}$");
        }

        public static bool CheckIbanFormat(string a_iban)
        {
            // Two letters, two check digits, then 1 to 30 uppercase letters or digits.
            return a_iban.CheckRegex(@"^[A-Z]{2}\d{2}[0-9A-Z]{1,30}$");
        }

        public static bool CheckIban(string a_iban)
        {
            if (CheckIbanFormat(a_iban))
            {
                string countryCode = a_iban.Substring(0, 2);
                string checksum = a_iban.Substring(2, 2);

                // Moves country code and check digits behind the rest, then expands letters to
                // two-digit numbers.
                string digitsOfIban = ConvertCharsToDigits(a_iban.Substring(4) + countryCode + checksum);

                return SuMath.ModAnyNumber(digitsOfIban, 97) == 1;
            }

            return false;
        }

        public static bool CheckIbanPl(string a_ibanPl)
        {
            // Same as CheckIban but also requires exactly 28 characters.
            if ((CheckIbanFormat(a_ibanPl)) && (a_ibanPl.Length == 28))
            {
                string countryCode = a_ibanPl.Substring(0, 2);
                string checksum = a_ibanPl.Substring(2, 2);

                string digitsOfIban = ConvertCharsToDigits(a_ibanPl.Substring(4) + countryCode + checksum);

                return SuMath.ModAnyNumber(digitsOfIban, 97) == 1;
            }

            return false;
        }

        public static bool CheckNrb(string a_nrb)
        {
            if ((a_nrb.ContainsOnlyDigits()) && (a_nrb.Length == 26))
            {
                string checksum = a_nrb.Substring(0, 2);

                // The 24 account digits are followed by a fixed four-digit block and then the two
                // check digits, and the result must leave 1 for modulus 97.
                return SuMath.ModAnyNumber(a_nrb.Substring(2) + "2521" + checksum, 97) == 1;
            }

            return false;
        }

        #region metody generujące sumy kontrolne
        public static int GenerateChecksumIban(string a_iban, out int a_actualChecksum)
        {
            if (CheckIbanFormat(a_iban))
            {
                string countryCode = a_iban.Substring(0, 2);
                string checksum = a_iban.Substring(2, 2);
                string suffix = a_iban.Substring(4);

                // The format check has already guaranteed two digits here, so int.Parse gets a
                // valid number.
                a_actualChecksum = int.Parse(checksum);

                // Substitutes "00" for the check digits, so 98 minus the result gives the digits
                // that make the full number leave 1.
                string bigNumber = ConvertCharsToDigits(suffix + countryCode + "00");

                return 98 - (SuMath.ModAnyNumber(bigNumber, 97)); //98 - reszta z dzielenia
            }
            else
            {
                throw new ArgumentException("Podany numer IBAN jest nieprawidłowy");
            }
        }

        public static int GenerateChecksumNrb(string a_nrb, out int a_actualChecksum)
        {
            if ((a_nrb.ContainsOnlyDigits()) && (a_nrb.Length == 26))
            {
                string checksum = a_nrb.Substring(0, 2);
                string suffix = a_nrb.Substring(2);

                a_actualChecksum = int.Parse(checksum);

                // Uses the same fixed block as CheckNrb with "00" as the check digits, and returns
                // the expected check value while a_actualChecksum holds the stored one.
                return 98 - SuMath.ModAnyNumber(suffix + "252100", 97); //98 - reszta z dzielenia
            }
            else
            {
                throw new ArgumentException("Podany numer NRB jest nieprawidłowy");
            }
        }
        
        public static int GenerateChecksumNrb(string a_nrbWithoutChecksum)
        {
            if ((a_nrbWithoutChecksum.ContainsOnlyDigits()) && (a_nrbWithoutChecksum.Length == 24))
            {
                // Takes the 24 digits without a check value and returns the check value to put in
                // front of them.
                return 98 - SuMath.ModAnyNumber(a_nrbWithoutChecksum + "252100", 97); //98 - reszta z dzielenia
            }
            else
            {
                throw new ArgumentException("Podany numer NRB bez sumy kontrolnej jest nieprawidłowy");
            }
        }

        /// <summary>
        /// Metoda zamieniająca ciąg symboli/cyfr na ciąg cyfr zgodnie z algorytmem sumy kontrolnej.
        /// </summary>
        /// <param name="a_input">ciąg symboli/cyfr do zamiany.</param>
        /// <returns>Metoda zwraca ciąg cyfr.</returns>
        /// <exception cref="ArgumentException">Metoda wyrzuca wyjątek gdy ciąg wejściowy ma niewłaściwy format.</exception>
        private static string ConvertCharsToDigits(string a_input)
        {
            // Restricts input to ASCII digits and uppercase letters, so the letter arithmetic
            // below stays in range. An empty string matches and yields an empty result.
            if (a_input.CheckRegex(@"^[0-9A-Z]*$"))
            {
                // StringBuilder przechowuje output stream
                // StringReader odczytuje input stream
                // StringWriter zapisuje output stream
                StringBuilder sb = new StringBuilder();

                using (StringReader reader = new StringReader(a_input))
                {
                    // The writer appends straight into sb, which is read once both readers are
                    // disposed.
                    using (StringWriter writer = new StringWriter(sb))
                    {
                        int i;
                        while ((i = reader.Read()) != -1)
                        {
                            char ch = Convert.ToChar(i);
                            if (char.IsDigit(ch))
                                writer.Write(ch);
                            else
                            {
                                // Maps 'A' to 10 through 'Z' to 35, always two digits, e.g. "AB"
                                // becomes "1011".
                                int val = ch - 'A' + 10;
                                writer.Write(val);
                            }
                        }
                    }
                }

                return sb.ToString();
            }
            else
            {
                throw new ArgumentException("Ciąg wejściowy ma nieprawidłowy format");
            }
        }
        #endregion
    }
}

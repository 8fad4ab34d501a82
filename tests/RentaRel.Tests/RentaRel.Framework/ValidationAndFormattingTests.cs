/*
 * Checks Polish identifier and bank-number validators, birth dates read from a PESEL, an NRB
 * check-digit generator, amounts written out in Polish words and the Mazovia text encoding, each
 * by calling the static library method with a fixed input and comparing to an expected result.
 * Each invalid row differs from a valid one in one character or in length, so a failing row points
 * at the check itself.
 */
using System;
using System.Text;
using RentaRel.Framework.IO;
using RentaRel.Framework.Utilities.Currency;
using RentaRel.Framework.Validation;
using Xunit;

namespace RentaRel.Tests.RentaRelFramework
{
  public class ValidationAndFormattingTests
  {
    [Theory]
    [InlineData("PESEL", "44051401458", true)]
    [InlineData("PESEL", "44051401459", false)]
    [InlineData("PESEL", "4405140145", false)]
    [InlineData("NIP", "123-456-32-18", true)]
    [InlineData("NIP", "1234563219", false)]
    [InlineData("REGON", "123456785", true)]
    [InlineData("REGON", "123456786", false)]
    [InlineData("ID", "ABA300000", true)]
    [InlineData("ID", "ABA400000", false)]
    [InlineData("IBAN", "PL61109010140000071219812874", true)]
    [InlineData("IBAN", "PL61109010140000071219812875", false)]
    [InlineData("NRB", "61109010140000071219812874", true)]
    [InlineData("NRB", "6110901014000007121981287", false)]
    public void PolishIdentifiersAndBankNumbersAreChecked(string a_kind, string a_value, bool a_valid)
    {
      // Picks the validator for the row's kind; any kind not named before it falls through to the
      // NRB check, and only the NRB rows reach it.
      Func<string, bool> check =
        a_kind == "PESEL" ? CheckIdentyficator.CheckPesel :
        a_kind == "NIP" ? CheckIdentyficator.CheckNip :
        a_kind == "REGON" ? CheckIdentyficator.CheckRegon :
        a_kind == "ID" ? CheckIdentyficator.CheckIdentityCard :
        a_kind == "IBAN" ? CheckBank.CheckIbanPl :
        CheckBank.CheckNrb;

      Assert.Equal(a_valid, check(a_value));
    }

    [Theory]
    [InlineData("44051401458", "1944-05-14")]
    [InlineData("02270803624", "2002-07-08")]
    public void PeselGivesBirthDateWithCenturyFromMonth(string a_pesel, string a_date)
    {
      // In the second row the month digits are 27, which is July with 20 added, and that places
      // the year in the 2000s, so 02-27-08 reads as 8 July 2002.
      Assert.Equal(DateTime.Parse(a_date), CheckIdentyficator.PeselToBirthDate(a_pesel));
    }

    [Fact]
    public void NrbChecksumIsGeneratedFromTheRest()
    {
      // The 24 digits are the valid NRB row's number without its first two, and the expected 61 is
      // those two digits, also seen after PL in the IBAN row.
      Assert.Equal(61, CheckBank.GenerateChecksumNrb("109010140000071219812874"));
    }

    [Theory]
    [InlineData("12.05", false, "dwanaście złotych 5/100")]
    [InlineData("1", false, "jeden złoty ")]
    [InlineData("90", false, "dziewięćdziesiąt złotych ")]
    [InlineData("2000000", false, "dwa miliony złotych ")]
    [InlineData("1234.56", true, "jeden tysiąc dwieście trzydzieści cztery złote pięćdziesiąt sześć groszy ")]
    [InlineData("0.50", false, "50/100")]
    public void AmountIsWrittenInPolishWords(string a_amount, bool a_groszeInWords, string a_expected)
    {
      // The invariant culture makes the dot the decimal separator whatever culture the test
      // machine runs under.
      var amount = decimal.Parse(a_amount, System.Globalization.CultureInfo.InvariantCulture);

      // Expected strings end with a space after the words, write grosze not in words as a fraction
      // over 100 with no leading zero (5/100), and for 0.50 hold only that fraction; the złoty
      // form follows the number, as in złoty after 1, złote after 1234 and złotych after 12.
      Assert.Equal(a_expected, CurrencyFormat.ConvertCurrencyToString(amount, a_groszeInWords, false, false, true, true));
    }

    [Fact]
    public void NegativeAmountIsRefused()
    {
      Assert.Throws<ArithmeticException>(() => CurrencyFormat.ConvertCurrencyToString(-1m));
    }

    [Fact]
    public void MazoviaEncodesPolishLettersToTheirCodePoints()
    {
      const string text = "Zażółć gęślą jaźń ĄĘŁŃÓŚŹŻ";
      // The text holds every Polish letter in both cases, so the round trip below covers each of
      // them.
      var bytes = MazoviaEncoding.Instance.GetBytes(text);

      // The four bytes checked are those of the third to sixth characters, the first Polish
      // letters in the text.
      Assert.Equal(new byte[] { 0xA7, 0xA2, 0x92, 0x8D }, new[] { bytes[2], bytes[3], bytes[4], bytes[5] });
      Assert.Equal(text, MazoviaEncoding.Instance.GetString(bytes));
      // Plain ASCII bytes decode to the same characters.
      Assert.Equal("a-Z", MazoviaEncoding.Instance.GetString(Encoding.ASCII.GetBytes("a-Z")));
    }
  }
}

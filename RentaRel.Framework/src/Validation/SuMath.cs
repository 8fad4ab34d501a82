using System;
using RentaRel.Framework.Validation;
using RentaRel.Framework.Validation.Format;

namespace RentaRel.Framework.Validation {
  /// <summary>
  /// Metody związane z wartościami dziesiętnymi system Math.*
  /// </summary>
  public static class SuMath
  {
    /// <summary>
    /// Created lazily on first use of Random and then shared by every caller of this class.
    /// </summary>
    private static Random Sm_random;
    /// <summary>
    /// .NET Random
    /// </summary>
    public static Random Random
                                    { get { if (Sm_random == null)
                                                     Sm_random = new Random();
                                                 return Sm_random;
                                               } 
                                                }
    /// <summary>
    /// Dowolnie długą wartość n (bez znaku) podajemy a_number i chcemy otrzymać n mod a_modulo w postaci ints.
    /// </summary>
    /// <param name="a_number">Wejscie ciąg znaków 0-9 bez znaku.</param>
    /// <param name="a_modulo">Wartość modułu dzielenia</param>
    /// <returns>Reszta z dzielenia a_number przez a_modulo</returns>
    public static int ModAnyNumber(string a_number, int a_modulo)
    {
      // Only non-negative digit strings are accepted, so the remainder is always built from plain
      // decimal digits with no sign.
      if (!a_number.IsNatural()) throw new ArgumentException("Wartość a_number nie jest reprezentacją liczby.");
      if (a_modulo == 0) throw new DivideByZeroException("Wartość a_modulo nie może być równa 0.");
      // Blocks are one digit shorter than int.MaxValue, so every chunk fits in a long even after a
      // remainder is put in front of it. On this platform int.MaxValue has 10 digits, so blocks
      // are 9 digits wide.
      int blockWidth = int.MaxValue.ToString().Length - 1;
      int remainder = 0;
      while (a_number.Length > blockWidth)
      {
        string substr1 = a_number.Substring(0, blockWidth);
        string substr2 = a_number.Substring(blockWidth);
        remainder = (int)(long.Parse(remainder.ToString() + substr1) % a_modulo);
        // The remainder is put in front of the next block, so the rest of the number still
        // counts from the right place. Example with modulo 7: 1234567890123 gives 123456789 % 7 =
        // 1, then "10123" is processed next.
        a_number = substr2;
      }
      // The digits left after the loop are read with the remainder from the last block in
      // front of them.
      if (a_number.Length > 0)
        remainder = (int)(long.Parse(remainder.ToString() + a_number) % a_modulo);
      return remainder;
    }
    /// <summary>
    /// Funkcja podnoszaca do potęgi
    /// </summary>
    /// <param name="a_base">Baza</param>
    /// <param name="a_exp">Wykładnik</param>
    /// <returns></returns>
    public static int IntPow( int a_base, int a_exp )
    {
      // This is square-and-multiply, so the loop runs once per bit of a_exp. Example: 10^3 gives
      // result 10, then 1000. Overflow is not checked, and a_exp of 0 or less returns 1.
      int result = 1;
      int bse = a_base;
      while (a_exp > 0)
      {
        if (a_exp % 2 != 0)
          result *= bse;
        bse *= bse;
        a_exp >>= 1; // a_exp = exp/2
      }
      return result;
    }
    /// <summary>
    /// Metoda zaokrąglająca z dużą dokładnością (decimal)
    /// </summary>
    /// <param name="a_value">Wartość przeznaczona do zaokrąglenia</param>
    /// <param name="a_precision">Liczba cyfr po przecinku</param>
    /// <returns>Zaokrąglona</returns>
    public static decimal Round( decimal a_value, int a_precision )
    {
      // a_precision must stay small enough that 10^a_precision fits in an int.
      decimal mul = SuMath.IntPow(10, a_precision);
      decimal valueWith2House = a_value * mul;
      decimal floor = Math.Floor(valueWith2House);
      // Halves are rounded up toward positive infinity. Example: Round(2.345m, 2) is 234.5, which
      // gives 235 and returns 2.35. Round(-2.345m, 2) is -234.5, whose floor is -235; since the
      // fraction is 0.5 it becomes -234 and returns -2.34.
      if (valueWith2House - floor >= 0.5m)
        floor++;
      return floor/mul;
    }
  }
}

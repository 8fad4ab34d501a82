using System;
using System.Diagnostics;
using RentaRel.Framework.Validation.Format;

namespace RentaRel.Framework.Validation.Format {
  /// <summary>
  /// Metody rozszerzające typ obiektu System.Char
  /// </summary>
  public static class FChar
  {
#if !CompactFramework
    [DebuggerStepThrough]
#endif
    /// <summary>
    /// Zamienia polskie znaki na odpowiedniki w alfabecie angielskim
    /// </summary>
    /// <param name="a_character">Obiekt rozszerzany</param>
    /// <returns>Nowa wartość char</returns>
    public static char ChangePolishSpecificCharacter(this char a_character)
    {
      switch (a_character)
      {
        case 'Ą':
          return 'A';
        case 'ą':
          return 'a';
        case 'Ć':
          return 'C';
        case 'ć':
          return 'c';
        case 'Ę':
          return 'E';
        case 'ę':
          return 'e';
        case 'Ł':
          return 'L';
        case 'ł':
          return 'l';
        case 'Ń':
          return 'N';
        case 'ń':
          return 'n';
        case 'Ó':
          return 'O';
        case 'ó':
          return 'o';
        case 'Ś':
          return 'S';
        case 'ś':
          return 's';
        case 'Ź':
          return 'Z';
        case 'ź':
          return 'z';
        case 'Ż':
          return 'Z';
        case 'ż':
          return 'z';
      }
      return a_character;
    }

#if !CompactFramework
    [DebuggerStepThrough]
#endif
    /// <summary>
    /// Zwraca reprezentację Rtf znaku polskiego.
    /// </summary>
    /// <param name="a_character">Obiekt rozszerzany</param>
    /// <returns>Stringowa reprezentacja Rtf znaku polskiego.</returns>
    public static string ChangePolishSpecificCharacterToRtf(this char a_character)
    {
      switch (a_character)
      {
        case 'Ą':
          return @"\'a5";
        case 'ą':
          return @"\'b9";
        case 'Ć':
          return @"\'c6";
        case 'ć':
          return @"\'e6";
        case 'Ę':
          return @"\'ca";
        case 'ę':
          return @"\'ea";
        case 'Ł':
          return @"\'a3";
        case 'ł':
          return @"\'b3";
        case 'Ń':
          return @"\'d1";
        case 'ń':
          return @"\'f1";
        case 'Ó':
          return @"\'d3";
        case 'ó':
          return @"\'f3";
        case 'Ś':
          return @"\'8c";
        case 'ś':
          return @"\'9c";
        case 'Ź':
          return @"\'8f";
        case 'ź':
          return @"\'9f";
        case 'Ż':
          return @"\'af";
        case 'ż':
          return @"\'bf";
      }
      return a_character.ToString(); 
    }

#if !CompactFramework
    [DebuggerStepThrough]
#endif
    /// <summary>
    /// Sprawdza czy znak jest znalezionym w alfabecie łacińskim.
    /// </summary>
    /// <param name="a_character">Obiekt rozszerzany</param>
    /// <returns>true - znak jest znalezionym w alfabecie łacińskim</returns>
    public static bool IsLatin(this char a_character)
    {
      return (a_character >= 'A' && a_character <= 'Z') || (a_character >= 'a' && a_character <= 'z');
    }

#if !CompactFramework
    [DebuggerStepThrough]
#endif
    /// <summary>
    /// Sprawdza czy znak jest znalezionym w polskim alfabecie.
    /// </summary>
    /// <param name="a_character">Obiekt rozszerzany.</param>
    /// <returns>true - znak jest znalezionym w polskim alfabecie</returns>
    public static bool IsPolishSpecificCharacter(this char a_character)
    {
      switch (a_character)
      {
        case 'Ą':
        case 'ą':
        case 'Ć':
        case 'ć':
        case 'Ę':
        case 'ę':
        case 'Ł':
        case 'ł':
        case 'Ń':
        case 'ń':
        case 'Ó':
        case 'ó':
        case 'Ś':
        case 'ś':
        case 'Ź':
        case 'ź':
        case 'Ż':
        case 'ż':
          return true;
      }
      return false;
    }

#if !CompactFramework
    [DebuggerStepThrough]
#endif
    /// <summary>
    /// Sprawdza czy znak jest znalezionym podkreślnikiem.
    /// </summary>
    /// <param name="a_character">Obiekt rozszerzany.</param>
    /// <returns>true - znak jest podkreślnikiem.</returns>
    public static bool IsUnderscore(this char a_character)
    {
      return a_character == '_';
    }
  }
}

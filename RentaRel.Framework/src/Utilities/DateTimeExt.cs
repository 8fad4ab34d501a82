/*
 * Works with a date split into three ten-day "decades" per month (days 1–10, 11–20 and 21 to month
 * end), numbered 1–36 across a year, and with quarters, weeks, Polish month names and a holiday
 * calendar. Instance members wrap a stored date and forward to the static overloads. The decade
 * helpers chain through GetDecadeRange, which finds a decade's first and last day; GetDecadeBegin,
 * GetDecadeEnd and AddDecades build on it. Holiday checks combine a fixed list of day.month keys
 * with Easter-based days from GetEasterDay, and GetNextWorkingDay walks forward until IsHoliday is
 * false.
 */
using System;
using System.Collections;

using RentaRel.Framework.Environment;

namespace RentaRel.Framework.Utilities
{
  public class DateTimeExt
  {
    /// <summary>
    /// The date every instance method reads. It is set to DateTimeApp.Now unless the constructor
    /// that takes a date replaces it.
    /// </summary>
    private DateTime m_object = DateTimeApp.Now;

    public DateTimeExt()
    {
      this.m_object = DateTimeApp.Now;
    } 

    public DateTimeExt(DateTime a_date)
    {
      this.m_object = a_date;      
    } 

    public int GetDecade()
    {
      return GetDecade(this.m_object);
    }

    public string GetDecadeDesc(int a_decade)
    {      
      // The stored month and year only pick the third decade's end day. a_decade comes from the
      // caller and need not match the stored date.
      return GetDecadeDesc(this.m_object.Month, this.m_object.Year, a_decade);
    }

    public static string GetDecadeDesc(DateTime a_date, int a_decade)
    {
      // A temporary instance wraps a_date so the instance overload can supply its month and year.
      DateTimeExt temp = new DateTimeExt(a_date);
      return temp.GetDecadeDesc(a_decade);
    }

    public int GetDecadeForCombo()
    {
      return GetDecadeForCombo(this.m_object);    
    }
            
    public static int GetDecade(DateTime a_date)
    {
      // Days 1–10 give 1, days 11–20 give 2, and day 21 onward gives 3 or more, capped at 3 so day
      // 31 stays in the third decade. Example: 25 March gives (24/10)+1 = 3, plus (3−1)*3 = 6, so
      // index 9, within 1–36.
      int temp = ((a_date.Day - 1) / 10) + 1;
      if(temp > 3)
      {
        temp = 3;
      }
      return temp + (a_date.Month - 1) * 3;
    }
    
    public static string GetDecadeDesc(int a_month, int a_year, int a_decade)
    {
      string temp = string.Empty;
      // Decades 1 and 2 have fixed day ranges. Any other a_decade value is treated as the third,
      // whose end depends on the month's length.
      if(a_decade == 1)
      {
        temp = "1-10";
      }
      else if(a_decade == 2)
      {
        temp = "11-20";
      }
      else
      {
        // A month outside 1–12 matches no case and leaves the range text empty.
        switch(a_month)
        {
          case 1:
          case 3:
          case 5:
          case 7:
          case 8:
          case 10:
          case 12:
          {
            temp = "21-31";
            break;
          }
          case 4:
          case 6:
          case 9:
          case 11:
          {
            temp = "21-30";
            break;
          }
          case 2:
          {
            // Gregorian leap rule: a year not divisible by 4 gets 28 days; divisible by 400 gets
            // 29; divisible by 100 but not 400 gets 28; other multiples of 4 get 29. So 1900 gives
            // "21-28" and 2000 gives "21-29".
            if((a_year % 4) != 0)
            {
              temp = "21-28";
            }
            else if((((a_year % 100) == 0) && ((a_year % 400) == 0)))
            {
              temp = "21-29";
            }
            else if((((a_year % 100) == 0) && ((a_year % 400) != 0)))
            {
              temp = "21-28";
            }
            else
            {
              temp = "21-29";
            }
            break;
          }
        }         
      }
      // The result reads range, month, year, e.g. decade 3, month 2, year 2000 gives "21-29
      // 2.2000".
      return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} {1}.{2}", temp, a_month, a_year);
    }

    public static int GetDecadeForCombo(DateTime a_date)
    {    
      // Zero-based form of GetDecade's day part: 0, 1 or 2, with days 21–31 all mapped to 2.
      int temp = (a_date.Day - 1) / 10;
      if(temp > 2)
      {
        temp = 2;
      }
      return temp;    
    }

    public static DateTime AddDecades(DateTime a_date, int a_cnt)
    {
      // Stepping starts from the decade's first day, so the result is always day 1, 11 or 21, and
      // an a_cnt of 0 returns that start.
      DateTime a = GetDecadeBegin(a_date);
      if(a_cnt > 0)
      {
        for(int i = a_cnt; i > 0; --i)
        {
          // Day 1 or 11 moves 10 days forward within the month. Day 21 moves to day 1 of the next
          // month. AddMonths from day 21 never clamps, because every month has a 21st. Example: 21
          // Feb + 1 gives 21 Mar, then 1 Mar.
          if(a.Day < 21)
          {
            a = a.AddDays(10);
          }
          else
          {
            a = a.AddMonths(1);
            a = new DateTime(a.Year, a.Month, 1);
          }
        }
      }
      else if(a_cnt < 0)
      {
        a_cnt *= -1;
        for(int i = a_cnt; i > 0; --i)
        {
          // Mirror of the forward walk: day 21 or 11 goes back 10 days, and day 1 goes to day 21
          // of the previous month. Example: 1 January gives 1 December of the prior year, then 21
          // December.
          if(a.Day > 1)
          {
            a = a.AddDays(-10);
          }
          else
          {
            a = a.AddMonths(-1);
            a = new DateTime(a.Year, a.Month, 21);
          }
        }        
      }
      return a;
    }

    public static void GetDecadeRange(int a_decadeIndx, int a_year, out DateTime a_begin, out DateTime a_end)
    {      
      // a_decadeIndx is the 1–36 index that GetDecade produces; it is turned into a start date
      // first.
      DateTime a = GetDecadeBegin(a_decadeIndx, a_year);                  
      GetDecadeRange(a, out a_begin, out a_end);             
    }

    /// <summary>
    /// a_begin is day 1, 11 or 21 of a_date's month. The third decade ends on the last day of the
    /// month. Example: 1 Feb 2023 + 1 month - 1 day = 28 Feb 2023.
    /// </summary>
    public static void GetDecadeRange(DateTime a_date, out DateTime a_begin, out DateTime a_end)
    {                        
      // Subtracting (Day − 1), (Day − 11) or (Day − 21) moves the date back to day 1, 11 or 21.
      // AddDays keeps a_date's time of day in both outputs.
      if(a_date.Day < 11)
      {
        a_begin = a_date.AddDays(-(a_date.Day - 1));
      }
      else if(a_date.Day < 21)
      {
        a_begin = a_date.AddDays(-(a_date.Day - 11));                 
      }
      else
      {
        a_begin = a_date.AddDays(-(a_date.Day - 21));         
      }
      // Decades that start on day 1 or 11 end 9 days later, on the 10th or 20th. The third-decade
      // branch goes back to day 1 before AddMonths, so the month step never clamps.
      if(a_begin.Day >= 21)
      {
        a_end = a_begin.AddDays(-20).AddMonths(1);
        a_end = a_end.AddDays(-1);
      }
      else
      {
        a_end = a_begin.AddDays(9);        
      }      
    }

    public static DateTime GetDecadeBegin(int a_decadeIndx, int a_year)
    {
      // There are three decades per month. Example: index 9 gives month (8/3)+1 = 3 and day ((9 −
      // 6 − 1) * 10) + 1 = 21, so 21 March. An index outside 1–36 yields a month or day out of
      // range, and the DateTime constructor throws.
      int temp_month = ((a_decadeIndx - 1) / 3) + 1;
      int temp_day = ((a_decadeIndx - ((temp_month - 1) * 3) - 1) * 10) + 1;
      return new DateTime(a_year, temp_month, temp_day);
    }

    /// <summary>
    /// Keeps only the start from GetDecadeRange; GetDecadeEnd below keeps only the end.
    /// </summary>
    public static DateTime GetDecadeBegin(DateTime a_date)
    {
      DateTime a, b;  
      GetDecadeRange(a_date, out a, out b);
      return a;
    }
    
    public static DateTime GetDecadeEnd(DateTime a_date)
    {
      DateTime a, b;    
      GetDecadeRange(a_date, out a, out b);
      return b;
    }
    public static DateTime GetDecadeEnd(int a_decadeIndx, int a_year)
    {
      // The index is turned into the decade's first day, and the end is then found from that date.
      DateTime a = GetDecadeBegin(a_decadeIndx, a_year);
      return GetDecadeEnd(a);
    }

    /// <summary>
    /// Index 0 is empty, so a month number 1–12 indexes the array directly. Sm_monthDesc and
    /// Sm_monthDescGenitive use the same layout.
    /// </summary>
    private static readonly string[] Sm_romanMonthDesc = { string.Empty, "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X", "XI", "XII" };

    public string GetMonthDesc()
    {      
      return Sm_monthDesc[m_object.Month];
    }

    public string GetMonthDescGenitive()
    {      
      return Sm_monthDescGenitive[m_object.Month];
    }

    public string GetRomanMonthDesc()
    {            
      return Sm_romanMonthDesc[m_object.Month];
    }

    public static string GetMonthDesc(int a_month)
    {      
      // The bounds check gives an empty string for months outside 1–12 instead of an
      // IndexOutOfRangeException.
      if(a_month > 0 && a_month < 13)
      {
        return Sm_monthDesc[a_month];
      }
      return string.Empty;
    }

    public static string GetRomanMonthDesc(int a_month)
    {
      if(a_month > 0 && a_month < 13)
      {
        return Sm_romanMonthDesc[a_month];
      }
      return string.Empty;   
    }

    public static string GetMonthDescGenitive(int a_month)
    {
      if(a_month > 0 && a_month < 13)
      {
        return Sm_monthDescGenitive[a_month];
      }
      return string.Empty;
    }
    
    public int GetQuarter()
    {      
      return GetQuater(this.m_object);
    }

    /// <summary>
    /// Index 0 is empty, so GetQuater's 1–4 result indexes the array directly.
    /// </summary>
    private static readonly string[] Sm_quaterDesc = { string.Empty, "I", "II", "III", "IV" };

    public static string GetQuaterDesc(DateTime a_date)
    {                  
      // string.Format is called without a culture here, so the current culture applies.
      return string.Format("Kwartał {0}", Sm_quaterDesc[GetQuater(a_date)]);
    }

    public string GetMonthDescForQuarter(int a_monthCount)
    {      
      return GetMonthDesc(GetQuater(m_object) * 3 + a_monthCount);
    }

    public static int GetQuater(DateTime a_date)
    {      
      // Months 1–3 give 1, 4–6 give 2, 7–9 give 3, and 10–12 give 4.
      return ((a_date.Month - 1) / 3) + 1;
    }

    public static string GetMonthDescForQuarter(int a_quarter, int a_monthCount)
    {
      // Only values above 4 are rejected here. Other values go on to GetMonthDesc, which returns
      // an empty string when a_quarter * 3 + a_monthCount falls outside 1–12.
      if(a_quarter > 4)
      {
        throw new ArgumentOutOfRangeException("a_quarter", a_quarter, "Numer kwartału spoza dopuszczalnych wartości");
      }
      return GetMonthDesc(a_quarter * 3 + a_monthCount);
    }

    public static DateTime GetFirstDayOfQuarter(DateTime a_date)
    {     
      // Rounds the month down to 1, 4, 7 or 10 and drops the day and time.
      return new DateTime(a_date.Year, ((a_date.Month - 1)/3) * 3 + 1, 1);
    }

    public static DateTime GetLastDayOfQuarter(DateTime a_date)
    {
      a_date = GetFirstDayOfQuarter(a_date);      
      DateTime a;
      // The quarter after the fourth starts in the next year, where month + 3 would be 13, so that
      // case is built as 1 January of year + 1. The answer is the day before the next quarter's
      // start, e.g. 15 Aug gives 1 Jul, then 1 Oct, then 30 Sep.
      if(a_date.Month == 10)
      {
        a = new DateTime(a_date.Year + 1, 1, 1);        
      }
      else
      {
        a = new DateTime(a_date.Year, a_date.Month + 3, 1);        
      }
      return a.AddDays(-1);
    }

    public static DateTime GetFirstDayOfMonth(DateTime a_date)
    {
      return new DateTime(a_date.Year, a_date.Month, 1);
    }

    public static DateTime GetLastDayOfMonth(DateTime a_date)
    {
      DateTime a;
      // December is handled separately because month + 1 would be 13.
      if(a_date.Month == 12)
      {
        a = new DateTime(a_date.Year + 1, 1, 1);
      }
      else
      {
        a = new DateTime(a_date.Year, a_date.Month + 1, 1);        
      }
      return a.AddDays(-1);
    }

    public static DateTime GetFirstDayOfWeek(DateTime a_date, DayOfWeek a_firstDayOfWeek)
    {     
      // (DayOfWeek − first + 7) % 7 counts the days a_date lies past the week start; adding 7
      // keeps the count non-negative. Example: Wednesday (3) with a Monday (1) start goes 2 days
      // back. The time of day is kept.
      return a_date.AddDays(- ((a_date.DayOfWeek - a_firstDayOfWeek + 7) % 7));
    }

    public static DateTime GetFirstDayOfWeek(DateTime a_date)
    {
      return GetFirstDayOfWeek(a_date, DayOfWeek.Sunday);
    }

    public static DateTime GetLastDayOfWeek(DateTime a_date ,DayOfWeek a_firstDayOfWeek)
    {
      // Adds the days left until the sixth day after the week start. Example: Wednesday with a
      // Monday start adds 6 − 2 = 4 days, reaching Sunday.
      return a_date.AddDays(6 - ((a_date.DayOfWeek -  a_firstDayOfWeek + 7) % 7));
    }

    public static DateTime GetLastDayOfWeek(DateTime a_date)
    {
      return GetLastDayOfWeek(a_date, DayOfWeek.Sunday);
    }

    public static DateTime GetMinDateTimeOfDay(DateTime a_date)
    {
      // Drops the time, giving midnight at the start of the same day.
      return new DateTime(a_date.Year, a_date.Month, a_date.Day);
    }

    public static DateTime GetMaxDateTimeOfDay(DateTime a_date)
    {
      DateTime temp;
      temp = new DateTime(a_date.Year, a_date.Month, a_date.Day);
      // 863999999999 ticks is one day (864,000,000,000 ticks of 100 ns) minus one tick, which
      // gives 23:59:59.9999999 on the same date.
      temp = temp.AddTicks(863999999999);
      return temp;
    }

    public static DateTime GetEasterDay(int a_year)
    {
      if((a_year < 33) || (a_year > 2999))
      {
        throw new ArgumentOutOfRangeException("a_year", "Rok spoza zakresu 33-2999");
      }
      int x;
      int y;
      int z;
      // d and e combine the year's remainders with values that GetAValue and GetBValue pick by
      // year range; the result is 22 March plus d + e days. Example for 2024: a = 10, b = 0, c =
      // 1, d = (190 + 24) % 30 = 4, e = (0 + 4 + 24 + 5) % 7 = 5, so y = 31 and the result is 31
      // March.
      int a = a_year % 19;
      int b = a_year % 4;
      int c = a_year % 7;
      int d = (a * 19 + GetAValue(a_year)) % 30;
      int e = ((2 * b + 4 * c + 6 * d + GetBValue(a_year)) % 7);
      // These two cases pull the result a week earlier. For example, d = 29 with e = 6 would give
      // y = 57 (26 April) and gives 19 April instead.
      if(((d == 29) && (e == 6)) || ((d == 28) && (e == 6) && a > 10))
      {
        d = d - 7;
      }
      x = d + e;
      y = x + 22;
      // y is at most 29 + 6 + 22 = 57, so for values above 31, y % 31 equals y − 31. Example: y =
      // 35 gives 4 April.
      if(y > 31)
      {
        z = y % 31;
        return new DateTime(a_year, 4, z);
      }
      else
      {
        return new DateTime(a_year, 3, y);
      }
    }

    /// <summary>
    /// Maps year ranges to the constant added into d. Years above 2999 fall through to 0, but the
    /// only caller, GetEasterDay, rejects them first.
    /// </summary>
    private static int GetAValue(int a_nYear)
    {
      int x = 0;
      if(a_nYear <= 1582)
      {
        x = 15;
        return x;
      }
      if(a_nYear <= 1699)
      {
        x = 22;
        return x;
      }
      if(a_nYear <= 1899)
      {
        x = 23;
        return x;
      }
      if(a_nYear <= 2199)
      {
        x = 24;
        return x;
      }
      if(a_nYear <= 2299)
      {
        x = 25;
        return x;
      }
      if(a_nYear <= 2399)
      {
        x = 26;
        return x;
      }
      if(a_nYear <= 2499)
      {
        x = 25;
        return x;
      }
      if(a_nYear <= 2599)
      {
        x = 26;
        return x;
      }
      if(a_nYear <= 2699)
      {
        x = 27;
        return x;
      }
      if(a_nYear <= 2899)
      {
        x = 27;
        return x;
      }
      if(a_nYear <= 2999)
      {
        x = 28;
        return x;
      }
      return x;
    }

    /// <summary>
    /// Maps year ranges to the constant added into e. The year bounds are the same as in
    /// GetAValue's table.
    /// </summary>
    private static int GetBValue(int a_nYear)
    {
      int x = 0;
      if(a_nYear <= 1582)
      {
        x = 6;
        return x;
      }
      if(a_nYear <= 1699)
      {
        x = 2;
        return x;
      }
      if(a_nYear <= 1799)
      {
        x = 3;
        return x;
      }
      if(a_nYear <= 1899)
      {
        x = 4;
        return x;
      }
      if(a_nYear <= 2099)
      {
        x = 5;
        return x;
      }
      if(a_nYear <= 2199)
      {
        x = 6;
        return x;
      }
      if(a_nYear <= 2299)
      {
        x = 0;
        return x;
      }
      if(a_nYear <= 2499)
      {
        x = 1;
        return x;
      }
      if(a_nYear <= 2599)
      {
        x = 2;
        return x;
      }
      if(a_nYear <= 2699)
      {
        x = 3;
        return x;
      }
      if(a_nYear <= 2899)
      {
        x = 4;
        return x;
      }
      if(a_nYear <= 2999)
      {
        x = 5;
      }
      return x;
    }

    public static DateTime GetBozeCialoDay(int a_year)
    {
      DateTime tempDay = GetEasterDay(a_year);
      // A fixed offset of 60 days from GetEasterDay, so this inherits the 33–2999 year limit.
      return tempDay.AddDays(60);
    }

    /// <summary>
    /// Shared by all callers. It holds "day.month" keys for fixed-date holidays and is filled by
    /// IsNationalHoliday.
    /// </summary>
    private static ArrayList Sm_nationalHolidays = new ArrayList();

    public static bool IsNationalHoliday(DateTime a_date)
    {
      // The list is filled only while empty, so it is built once. Keys have no leading zeros,
      // matching the format below; e.g. 3 May is "3.5".
      if(Sm_nationalHolidays.Count == 0)
      {
        Sm_nationalHolidays.Add("1.1");
        Sm_nationalHolidays.Add("6.1");
        Sm_nationalHolidays.Add("1.5");
        Sm_nationalHolidays.Add("3.5");
        Sm_nationalHolidays.Add("15.8");
        Sm_nationalHolidays.Add("1.11");
        Sm_nationalHolidays.Add("11.11");
        Sm_nationalHolidays.Add("25.12");
        Sm_nationalHolidays.Add("26.12");
      }
      // Year and time are ignored, so the same keys match every year.
      string nationalDate = string.Format("{0}.{1}", a_date.Day, a_date.Month);
      return Sm_nationalHolidays.Contains(nationalDate);
    }

    public static bool IsEasterFirst(DateTime a_date)
    {
      // Only month and day are compared, since temp is computed for a_date's own year. Years
      // outside 33–2999 make GetEasterDay throw, and so IsHoliday throws too.
      DateTime temp = GetEasterDay(a_date.Year);
      if((temp.Month == a_date.Month) && (temp.Day == a_date.Day))
      {
        return true;
      }
      return false;    
    }

    public static bool IsEasterSecond(DateTime a_date)
    {
      // The day after Easter can move into the next month; comparing month and day handles that
      // case.
      DateTime temp = GetEasterDay(a_date.Year).AddDays(1);
      if((temp.Month == a_date.Month) && (temp.Day == a_date.Day))
      {
        return true;
      }
      return false;
    }

    public static bool IsBozeCialo(DateTime a_date)
    {
      DateTime temp = GetBozeCialoDay(a_date.Year);
      if((temp.Month == a_date.Month) && (temp.Day == a_date.Day))
      {
        return true;
      }
      return false;    
    }

    public static bool IsHoliday(DateTime a_date, bool a_saturdays, bool a_sunday)    
    {
      // Saturdays and Sundays count only when their flag is set. Fixed holidays and the three
      // Easter-based days always count.
      if((a_saturdays && a_date.DayOfWeek == DayOfWeek.Saturday) ||
         (a_sunday && a_date.DayOfWeek == DayOfWeek.Sunday) ||
         (IsNationalHoliday(a_date) || 
         IsEasterFirst(a_date) || 
         IsEasterSecond(a_date) || 
         IsBozeCialo(a_date)))
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    public static DateTime GetNextWorkingDay(DateTime a_date)    
    {
      // A date that is already a working day is returned unchanged. Otherwise the loop steps one
      // day at a time, always treating Saturdays and Sundays as non-working.
      if(!IsHoliday(a_date, true, true))
      {
        return a_date;
      }
      DateTime temp = a_date;
      do
      {
        temp = temp.AddDays(1);
      } while(IsHoliday(temp, true, true));
      return temp;
    }
    
    /// <summary>
    /// Numbers the days Monday = 1 through Sunday = 7. Sunday reaches the default branch, as would
    /// any value outside the enum.
    /// </summary>
    public static int GetNrDayOfWeek(DayOfWeek a_day)
    {
      switch(a_day)
      {
        case DayOfWeek.Monday : return 1;
        case DayOfWeek.Tuesday : return 2;
        case DayOfWeek.Wednesday : return 3;
        case DayOfWeek.Thursday : return 4;
        case DayOfWeek.Friday : return 5;
        case  DayOfWeek.Saturday : return 6;        
        default : return 7;
      }
    }

    private static readonly string[] Sm_monthDesc = { string.Empty, "styczeń", "luty", "marzec", "kwiecień", "maj", "czerwiec", "lipiec", "sierpień", "wrzesień", "październik", "listopad", "grudzień" };

    private static readonly string[] Sm_monthDescGenitive = { string.Empty, "stycznia", "lutego", "marca", "kwietnia", "maja", "czerwca", "lipca", "sierpnia", "września", "października", "listopada", "grudnia" };
  }
}

/*
 * Replaceable clock for tests. Now passes DateTimeApp.Now through until a setter switches on test
 * mode; after that it returns either a frozen value or the real time shifted by a stored offset.
 * Disposing an instance switches test mode off.
 */
using System;

namespace RentaRel.Framework.Environment
{
  public sealed class VDateTime : IDisposable
  {
    public VDateTime()
    {
      
    }

    public VDateTime(DateTime a_dateTime, bool a_running)
    {
      VDateTime.SetTime(a_dateTime);
      VDateTime.Running = a_running;
    }

    public VDateTime(DateTime a_dateTime) : this(a_dateTime, true)
    {
    }

    public void Dispose()
    {
      VDateTime.BackToNormal();
    }

    static DateTime Sm_constTime = DateTime.MinValue;
    static TimeSpan Sm_fakeToReal = TimeSpan.Zero;
    static bool Sm_testMode;

    public static DateTime Now
    {
      get 
      {
        if (Sm_testMode)
        {
          if (Sm_constTime != DateTime.MinValue)
            return Sm_constTime;

          return DateTimeApp.Now - Sm_fakeToReal;
        }

        return DateTimeApp.Now;
      }
    }

    public static void SetTime(DateTime a_newFakeTime)
    {
      Sm_testMode = true;
      // Example: at real time 12:00, SetTime of 10:00 stores a two-hour offset, so at real 12:30
      // Now returns 10:30.
      Sm_fakeToReal = DateTimeApp.Now - a_newFakeTime;
      if (Sm_constTime != DateTime.MinValue)
        Sm_constTime = a_newFakeTime;
    }

    public static bool Running
    {
      get { return Sm_constTime == DateTime.MinValue; }
      set 
      {
        Sm_testMode = true;
        if (value)
        {
          // Resuming re-bases the offset on the frozen value, so the clock continues from where it
          // stopped.
          SetTime(VDateTime.Now);
          Sm_constTime = DateTime.MinValue;
          return;
        }

        Sm_constTime = VDateTime.Now;
        return; 
      }
    }

    public static void BackToNormal()
    {
      Sm_testMode = false;
    }
  }
}

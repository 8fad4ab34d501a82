/*
 * Static helpers that run caller-supplied delegates on up to four arguments. The overloads that
 * take only a condition return the predicate's result. The overloads that also take an action call
 * it with the same arguments only when the predicate returns true. The Section overloads invoke
 * the given function or action directly and pass back any result. No delegate is checked for null,
 * so a null one throws when invoked.
 */
using System;

namespace RentaRel.Framework.Utilities
{
  public static class Execute
  {
    /// <summary>
    /// The struct constraint separates this from IfObject&lt;TObj&gt;, which takes reference types.
    /// The value reaches the condition as a copy.
    /// </summary>
    public static bool IfValue<TValue>(TValue a_value, Func<TValue, Boolean> a_condition) where TValue : struct
    {
      return a_condition(a_value);
    }

    public static bool IfObject<TObj>(TObj a_object, Func<TObj, Boolean> a_condition) where TObj : class
    {
      return a_condition(a_object);
    }

    public static bool IfObject<TObj1, TObj2>(TObj1 a_object1, TObj2 a_object2, Func<TObj1, TObj2, Boolean> a_condition)
    {
      return a_condition(a_object1, a_object2);
    }

    public static bool IfObject<TObj1, TObj2, TObj3>(TObj1 a_object1, TObj2 a_object2, TObj3 a_object3, Func<TObj1, TObj2, TObj3, Boolean> a_condition)
    {
      return a_condition(a_object1, a_object2, a_object3);
    }

    public static bool IfObject<TObj1, TObj2, TObj3, TObj4>(TObj1 a_object1, TObj2 a_object2, TObj3 a_object3, TObj4 a_object4, Func<TObj1, TObj2, TObj3, TObj4, Boolean> a_condition)
    {
      return a_condition(a_object1, a_object2, a_object3, a_object4);
    }

    /// <summary>
    /// The condition runs first; the action then runs at most once, and only on a true result, with
    /// the same value.
    /// </summary>
    public static void IfValue<TValue>(TValue a_value, Func<TValue, Boolean> a_condition, Action<TValue> a_action) where TValue : struct
    {
      if (a_condition(a_value))
      {
        a_action(a_value);
      }
    }

    /// <summary>
    /// The condition is still called when a_object is null, so it must handle null itself.
    /// </summary>
    public static void IfObject<TObj>(TObj a_object, Func<TObj, Boolean> a_condition, Action<TObj> a_action) where TObj : class
    {
      if (a_condition(a_object))
      {
        a_action(a_object);
      }
    }

    /// <summary>
    /// Unlike the one-argument forms, the multi-argument overloads have no type constraints, so
    /// value and reference types can be mixed.
    /// </summary>
    public static void IfObject<TObj1, TObj2>(TObj1 a_object1, TObj2 a_object2, Func<TObj1, TObj2, Boolean> a_condition, Action<TObj1, TObj2> a_action)
    {
      if (a_condition(a_object1, a_object2))
      {
        a_action(a_object1, a_object2);
      }
    }

    public static void IfObject<TObj1, TObj2, TObj3>(TObj1 a_object1, TObj2 a_object2, TObj3 a_object3, Func<TObj1, TObj2, TObj3, Boolean> a_condition, Action<TObj1, TObj2, TObj3> a_action)
    {
      if (a_condition(a_object1, a_object2, a_object3))
      {
        a_action(a_object1, a_object2, a_object3);
      }
    }

    public static void IfObject<TObj1, TObj2, TObj3, TObj4>(TObj1 a_object1, TObj2 a_object2, TObj3 a_object3, TObj4 a_object4, Func<TObj1, TObj2, TObj3, TObj4, Boolean> a_condition, Action<TObj1, TObj2, TObj3, TObj4> a_action)
    {
      if (a_condition(a_object1, a_object2, a_object3, a_object4))
      {
        a_action(a_object1, a_object2, a_object3, a_object4);
      }
    }

    #region Section functions

    /// <summary>
    /// Runs a_section on the argument and returns its result unchanged. Nothing is caught, so
    /// exceptions from the delegate reach the caller.
    /// </summary>
    public static TReturn Section<TObj1, TReturn>(TObj1 a_object, Func<TObj1, TReturn> a_section)
    {
      return a_section(a_object);
    }

    public static TReturn Section<TObj1, TObj2, TReturn>(TObj1 a_object1, TObj2 a_object2, Func<TObj1, TObj2, TReturn> a_section)
    {
      return a_section(a_object1, a_object2);
    }

    public static TReturn Section<TObj1, TObj2, TObj3, TReturn>(TObj1 a_object1, TObj2 a_object2, TObj3 a_object3, Func<TObj1, TObj2, TObj3, TReturn> a_section)
    {
      return a_section(a_object1, a_object2, a_object3);
    }

    public static TReturn Section<TObj1, TObj2, TObj3, TObj4, TReturn>(TObj1 a_object1, TObj2 a_object2, TObj3 a_object3, TObj4 a_object4, Func<TObj1, TObj2, TObj3, TObj4, TReturn> a_section)
    {
      return a_section(a_object1, a_object2, a_object3, a_object4);
    }

    /// <summary>
    /// The Action forms mirror the Func forms for sections that return nothing.
    /// </summary>
    public static void Section<TObj1>(TObj1 a_value, Action<TObj1> a_section)
    {
      a_section(a_value);
    }

    public static void Section<TObj1, TObj2>(TObj1 a_object1, TObj2 a_object2, Action<TObj1, TObj2> a_section)
    {
      a_section(a_object1, a_object2);
    }

    public static void Section<TObj1, TObj2, TObj3>(TObj1 a_object1, TObj2 a_object2, TObj3 a_object3, Action<TObj1, TObj2, TObj3> a_section)
    {
      a_section(a_object1, a_object2, a_object3);
    }

    public static void Section<TObj1, TObj2, TObj3, TObj4>(TObj1 a_object1, TObj2 a_object2, TObj3 a_object3, TObj4 a_object4, Action<TObj1, TObj2, TObj3, TObj4> a_section)
    {
      a_section(a_object1, a_object2, a_object3, a_object4);
    }

    #endregion
  }
}

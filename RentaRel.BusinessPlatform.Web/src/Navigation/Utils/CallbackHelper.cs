/*
 * Passes a Callback script from one page to the next through the query string. StoreCallback saves
 * the script under a new Guid and returns "&Callback=" followed by that Guid. RestoreCallback
 * reads the Guid back from the query string and rebuilds a Callback, and GetScript removes the
 * stored entry. The Callback's key and script are read from its non-public fields by reflection.
 * All instances read and write one static dictionary, so entries are shared by every session in
 * the application domain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Web;

namespace RentaRel.BusinessPlatform.Web.Navigation.Utils
{
   public class CallbackHelper
   {
      #region Nested type: CallbackItem

      private class CallbackItem
      {
         #region Properties

         public string CallbackData { get; private set; }

         public DateTime Timestamp { get; private set; }

         #endregion Properties

         #region Constructors

         public CallbackItem(string a_callbackData)
         {
            this.CallbackData = a_callbackData;
            this.Timestamp = DateTime.UtcNow;
         }

         #endregion Constructors
      }

      #endregion Nested type: CallbackItem

      #region Fields

      /// <summary>
      /// The field names must match the private fields declared in Callback, or the reflection
      /// calls below fail.
      /// </summary>
      private static readonly FieldInfo KeyFieldInfo = typeof(Callback).GetField("m_key", BindingFlags.NonPublic | BindingFlags.Instance);
      private static readonly FieldInfo ScriptFieldInfo = typeof(Callback).GetField("m_script", BindingFlags.NonPublic | BindingFlags.Instance);

      /// <summary>
      /// Static, so it is shared across requests and sessions, and a ConcurrentDictionary is used
      /// because of that.
      /// </summary>
      private static readonly ConcurrentDictionary<Guid, CallbackItem> Data = new ConcurrentDictionary<Guid, CallbackItem>();

      #endregion Fields

      #region Properties

      /// <summary>
      /// The instance indexer only forwards to the static Data, so the instance returned by
      /// GetInstance does not change which store is used.
      /// </summary>
      private CallbackItem this[Guid a_key]
      {
         get
         {
            CallbackItem value;
            return !Data.TryGetValue(a_key, out value) ? null : value;
         }
         set { Data[a_key] = value; }
      }

      #endregion Properties

      #region Methods

      internal static string StoreCallback(ChangeRelationNavigationData a_changeRelationNavigationData)
      {
         // With no callback nothing is stored and null is returned, so the caller appends no
         // query-string fragment.
         if (a_changeRelationNavigationData.Callback != null)
         {
            var key = Guid.NewGuid();
            var script = (string)ScriptFieldInfo.GetValue((a_changeRelationNavigationData.Callback));
            GetInstance()[key] = new CallbackItem(script);

            return string.Format("&{0}={1}", "Callback", key);
         }
         return null;
      }

      internal static bool RestoreCallback(out Callback a_callback)
      {
         a_callback = null;
         // Returns true whenever the "Callback" key is in the query string, even if no entry
         // exists for it. Callers must therefore check a_callback for null.
         if (PageHelper.IsQueryStringKeyPresent((System.Web.UI.Page)HttpContext.Current.CurrentHandler, "Callback"))
         {
            var key = PageHelper.GetGuidFromQueryString("Callback");
            var item = GetInstance()[key];
            if (item != null)
            {
               a_callback = new Callback(key, item.CallbackData);
            }
            // Pruning happens only here, after a restore.
            RemoveOldItems();

            return true;
         }

         return false;
      }

      public static string GetScript(Callback a_callback)
      {
         // Removes the entry, so a later RestoreCallback with the same key leaves a_callback null.
         // The script itself is still read from the Callback object.
         Data.Remove((Guid)KeyFieldInfo.GetValue(a_callback));
         return (string)ScriptFieldInfo.GetValue(a_callback);
      }

      private static void RemoveOldItems()
      {
         // Nothing is pruned until more than 5 entries exist. Then entries older than 5 minutes
         // are removed. Example: of 7 entries, 3 older than 5 minutes are removed and 4 remain.
         // The list is built first, so removal does not change the sequence being filtered.
         if (Data.Count > 5)
         {
            var time = DateTime.UtcNow.AddMinutes(-5);
            Data.Where(a_item => a_item.Value.Timestamp < time).ToList().ForEach(a_item => Data.Remove(a_item.Key));
         }
      }

      private static CallbackHelper GetInstance()
      {
         return HttpContext.Current.Session["Callback"] as CallbackHelper ?? new CallbackHelper();
      }

      #endregion Methods
   }

   internal static class Extensions
   {
      #region Methods

      /// <summary>
      /// ConcurrentDictionary implements IDictionary.Remove explicitly, so the cast is needed to
      /// reach it. The bool result is discarded, so a missing key does nothing.
      /// </summary>
      internal static void Remove<T1, T2>(this ConcurrentDictionary<T1, T2> a_this, T1 a_key)
      {
         ((IDictionary<T1, T2>)a_this).Remove(a_key);
      }

      #endregion Methods
   }
}

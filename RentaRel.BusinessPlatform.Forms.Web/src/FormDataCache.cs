/*
 * Tracks, per form entry key and per session, the record's audit modification date at the moment
 * it was first stored, so a later check can tell whether the record changed meanwhile. Store
 * captures the date once per key into a dictionary kept in session state. IsChanged compares that
 * captured date with the record's current audit date at whole-second precision, and also reports
 * whether the current user was the last modifier. ClearAndStore re-captures one key;
 * ClearAllEntries drops every key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.SessionState;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Core.PlatformEntities;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Forms.Web
{
    public static class FormDataCache
    {
        
        private const string DateTimeType = "DateTime";
        private const string ModifiedByType = "String";
	   
        /// <summary>
        /// Reads the first date-time audit field with AuditTypeValue 2. It returns
        /// DateTime.MinValue when there is no element, no such field, or a null value.
        /// </summary>
        private static DateTime GetModificationDate(WebBaseControl form)
        {
            IDataElement item = form.DataAccess.Element;
            if (item == null)
            {
                return DateTime.MinValue;
            }
            var auditField = form.DataAccess.DataStructure.ChildFields.FirstOrDefault(x => x.IsAuditType && x.Type is IFieldTypeDateTime && x.AuditTypeValue == 2);
            if (auditField == null) return DateTime.MinValue;
            return (DateTime?) ((IDataComplex) item).Get(auditField.Name) ?? DateTime.MinValue;
        }

        private static string GetModifiedBy(WebBaseControl form)
        {
            IDataElement item = form.DataAccess.Element;
            if (item == null)
            {
                return null;
            }
            // The last modifier is the first text audit field with AuditTypeValue 3; its value is
            // compared as a string against the user's ID.
            var auditField = form.DataAccess.DataStructure.ChildFields.FirstOrDefault(x => x.IsAuditType && x.Type is IFieldTypeText && x.AuditTypeValue == 3);
            if (auditField == null) return null;
            return ((IDataComplex)item).Get(auditField.Name)?.ToString();
        }

        /// <summary>
        /// Store never overwrites an existing key, so the key is removed first to force the current
        /// date to be captured again.
        /// </summary>
        public static void ClearAndStore(WebMainForm form, HttpSessionState a_session)
        {
            FormDataSession.GetFromSession(a_session).Remove(form.UniqueEntryIdKey);
            Store(form, a_session);
        }

        public static void ClearAllEntries(HttpSessionState a_session)
        {
           FormDataSession.GetFromSession(a_session).ClearAllEntries();
        }

        public static void Store(WebMainForm form, HttpSessionState a_session)
        {
            // The date is passed lazily and is only read when the key is not cached yet.
            FormDataSession.GetFromSession(a_session).Store(form.UniqueEntryIdKey,() => GetModificationDate(form));
        }

        public static bool IsSameUser(WebMainForm form)
        {
            var modifiedBy = GetModifiedBy(form);
            var currentUser = ObjectBuilder.GetInstance<IUserInfo>().ID.ToString();
            // An empty or missing value on either side counts as a different user.
            return !string.IsNullOrEmpty(modifiedBy) && !string.IsNullOrEmpty(currentUser) && modifiedBy == currentUser;
        }

        /// <summary>
        /// When nothing is cached for the key, the fallback equals the current date, so the result
        /// is false.
        /// </summary>
        public static bool IsChanged(WebMainForm form, HttpSessionState a_session, out bool a_sameUser)
        {
            a_sameUser = IsSameUser(form);
            // This value is the fallback; when the key is cached, the stored date
            // overwrites it.
            var storedDate = GetModificationDate(form);
            DateTime cachedDate;
            if (FormDataSession.GetFromSession(a_session).TryGetModificationDate(form.UniqueEntryIdKey, out cachedDate))
            {
                storedDate = cachedDate;
            }
            // Milliseconds are ignored: a cached 10:15:30.200 and a current 10:15:30.900 both trim
            // to 10:15:30, so the record counts as unchanged.
            return TrimMilliseconds(storedDate) != TrimMilliseconds(GetModificationDate(form));
        }

        /// <summary>
        /// The constructor used here also drops sub-millisecond ticks and sets Kind to Unspecified.
        /// </summary>
        public static DateTime TrimMilliseconds(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, 0);
        }
        
        /// <summary>
        /// Serializable allows the cache to be kept in session modes that serialize their contents.
        /// </summary>
        [Serializable]
        private class FormDataSession
        {
            private readonly Dictionary<string, DateTime> _cache = new Dictionary<string, DateTime>();
            private const string SessionKey = "_FormDataSession";

            public void Store(string key, Func<DateTime> getDateTime)
            {
                // The first stored date for a key wins; later Store calls leave it unchanged.
                if (!_cache.ContainsKey(key))
                {
                    _cache[key] = getDateTime.Invoke();
                }
            }

            public bool TryGetModificationDate(string key, out DateTime a_date)
            {
                return _cache.TryGetValue(key, out a_date);
            }

            public void Remove(string key)
            {
                _cache.Remove(key);
            }

            /// <summary>
            /// The cache is created lazily and written back to the session, so every later call in
            /// the same session shares one instance.
            /// </summary>
            public static FormDataSession GetFromSession(HttpSessionState a_session)
            {
                var entry = a_session[SessionKey] as FormDataSession;
                if (entry != null) return entry;
                entry = new FormDataSession();
                a_session[SessionKey] = entry;
                return entry;
            }

            public void ClearAllEntries()
            {
                _cache.Clear();
            }
        }
    }
}

/*
 * Stores per-user settings as text, usually JSON, in the USER_SETTINGS table, keyed by user id and
 * element id. A copy is cached in the ASP.NET session as a dictionary from user id to that user's
 * items. The first read for a user loads all of their rows into the cache. Writes run a SQL MERGE
 * and then update or add the cached item, and removal deletes the row and then drops the cached
 * item. The user id is read from IUserInfo on every access.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities.Edm6;
using Newtonsoft.Json;

namespace RentaRel.BusinessPlatform.Common.Web.UserSettings
{
    public class UserSettings
    {
        /// <summary>
        /// Filled by SqlQuery from SelectCommand, whose column aliases ElementId and Data match
        /// these property names.
        /// </summary>
        [Serializable]
        private class UserSettingItem
        {
            public string ElementId { get; set; }
            public string Data { get; set; }
        }
        private static class DataAccess
        {
            /// <summary>
            /// Upserts one row per user and element; WITH (HOLDLOCK) keeps two concurrent merges
            /// for the same key from both taking the insert branch.
            /// </summary>
            private static readonly string MergeCommand = $@"MERGE {Schema.TableName} WITH (HOLDLOCK) T
                                                            USING (SELECT @UserId, @ElementId, @JsonData) S ({Schema.UserId}, {Schema.ElementId}, {Schema.JsonData})
                                                                ON (T.{Schema.UserId} = S.{Schema.UserId} AND T.{Schema.ElementId} = S.{Schema.ElementId})
                                                            WHEN MATCHED THEN UPDATE SET {Schema.JsonData} = @JsonData
                                                            WHEN NOT MATCHED THEN INSERT ({Schema.UserId}, {Schema.ElementId}, {Schema.JsonData})
                                                                                  VALUES (@UserId, @ElementId, @JsonData);";
            private static readonly string SelectCommand = $@"SELECT {Schema.ElementId} ElementId, {Schema.JsonData} Data FROM {Schema.TableName} WHERE {Schema.UserId} = @UserId";
            private static readonly string RemoveCommand = $@"DELETE {Schema.TableName} WHERE {Schema.UserId} = @UserId AND {Schema.ElementId} = @ElementId";
            /// <summary>
            /// The dictionary keys become the SqlParameter names, so callers pass them with the "@"
            /// prefix.
            /// </summary>
            public static void Merge(Dictionary<string, object> parameters)
            {
                DataContext.Current().GetDbContext().Database.ExecuteSqlCommand(MergeCommand, parameters.Select(x => new SqlParameter(x.Key, x.Value)).Cast<object>().ToArray());
            }
            public static IEnumerable<UserSettingItem> Select(string userId)
            {
                return DataContext.Current().GetDbContext().Database.SqlQuery<UserSettingItem>(SelectCommand, new SqlParameter("UserId", userId));
            }
            public static void Remove(string userId, string elementId)
            {
                DataContext.Current().GetDbContext().Database.ExecuteSqlCommand(RemoveCommand, new SqlParameter("UserId", userId), new SqlParameter("ElementId", elementId));
            }
        }
        /// <summary>
        /// Resolved lazily from the session key "UserSettingsCache" and created there if absent, so
        /// the first access needs HttpContext.Current with an enabled session.
        /// </summary>
        private ConcurrentDictionary<string, List<UserSettingItem>> _cache;
        private ConcurrentDictionary<string, List<UserSettingItem>> Cache
        {
            get
            {
                if (_cache == null)
                {
                    var cache = System.Web.HttpContext.Current.Session["UserSettingsCache"] as ConcurrentDictionary<string, List<UserSettingItem>>;
                    if (cache == null)
                    {
                        cache = new ConcurrentDictionary<string, List<UserSettingItem>>();
                        System.Web.HttpContext.Current.Session["UserSettingsCache"] = cache;
                    }
                    _cache = cache;
                }
                return _cache;
            }
        }
        public string UserId => ObjectBuilder.GetInstance<IUserInfo>().ID?.ToString();
        public string GetData(string elementId, string defaultValue = null)
        {
            // With no user id, the default is returned without touching the cache or the database.
            if (UserId == null)
            {
                return defaultValue;
            }

            return GetUserSettingsItem(elementId)?.Data ?? defaultValue;
        }
        /// <summary>
        /// Deserializes the stored JSON; for example, the stored text "true" gives
        /// GetData&lt;bool&gt;("x") == true, and a missing item gives defaultValue.
        /// </summary>
        public T GetData<T>(string elementId, T defaultValue = default)
        {
            var serializedData = GetData(elementId);
            return serializedData == null ? defaultValue : JsonConvert.DeserializeObject<T>(serializedData);
        }
        public void SetData(string elementId, string data)
        {
            InternalSetData(elementId, data);
        }
        /// <summary>
        /// The string overload stores the text as is, while this one stores the JSON form of data.
        /// </summary>
        public void SetData(string elementId, object data)
        {
            InternalSetData(elementId, JsonConvert.SerializeObject(data));
        }
        public void RemoveData(string elementId)
        {
            // The database row is deleted first; the cache changes only if this user's items are
            // already loaded and contain the element.
            DataAccess.Remove(UserId, elementId);

            var data = GetUserSettings();
            var elementToRemove = data?.SingleOrDefault(x => x.ElementId == elementId);
            if (elementToRemove != null)
            {
                data.Remove(elementToRemove);
            }
        }

        /// <summary>
        /// Writes to the database first, then keeps the cache in step. If the user was not cached
        /// yet, the lookup below loads all rows, including the one just merged.
        /// </summary>
        private void InternalSetData(string elementId, string serializedData)
        {
            DataAccess.Merge(new Dictionary<string, object>
            {
                {"@UserId", UserId},
                {"@ElementId", elementId},
                {"@JsonData", serializedData }
            });

            var userSettings = GetUserSettingsItem(elementId);
            if (userSettings == null)
            {
                userSettings = new UserSettingItem();
                // Appends to the user's existing list or starts a new one; the item is filled in
                // below, and because the list holds this same object, the cached copy sees those
                // values.
                Cache.AddOrUpdate(UserId, s => new List<UserSettingItem> { userSettings }, (s, list) =>
                {
                    list.Add(userSettings);
                    return list;
                });
            }

            userSettings.ElementId = elementId;
            userSettings.Data = serializedData;
        }
        private void ReadAllFromDatabase()
        {
            var data = GetFromDatabase();
            // Replaces the whole cached list for the user with the rows just read.
            Cache.AddOrUpdate(UserId, data, (key, items) => data);
        }
        private List<UserSettingItem> GetFromDatabase()
        {
            return DataAccess.Select(UserId).ToList();
        }
        /// <summary>
        /// Loads the user's rows on a cache miss. SingleOrDefault throws if the list holds two
        /// items with the same ElementId.
        /// </summary>
        private UserSettingItem GetUserSettingsItem(string elementId)
        {
            if (!Cache.ContainsKey(UserId))
            {
                ReadAllFromDatabase();
            }
            var settings = GetUserSettings();
            return settings?.SingleOrDefault(x => x.ElementId == elementId);
        }
        private List<UserSettingItem> GetUserSettings()
        {
            // Null means this user's settings were never loaded into the cache.
            if (!Cache.TryGetValue(UserId, out var value))
            {
                return null;
            }
            return value;
        }
        public string GetCorrectContainerClass()
        {
            // Returns the raw stored text of the "Fluid" setting, or "container" when there is
            // none or no user.
            return GetData("Fluid", "container");
        }
        /// <summary>
        /// Table and column names that are spliced into the SQL text in DataAccess.
        /// </summary>
        internal static class Schema
        {
            public const string TableName = "USER_SETTINGS";
            public const string UserId = "US_USER_ID";
            public const string ElementId = "US_ELEMENT_ID";
            public const string JsonData = "US_JSON_DATA";
        }
    }
}

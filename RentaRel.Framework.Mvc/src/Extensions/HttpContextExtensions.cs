/*
 * Per-request caching helpers over HttpContext.Items, plus a cookie that carries return-URL
 * parameters. The GetOrAddItem overloads store a value the first time a key is requested and
 * return the stored value afterwards, for both HttpContext and HttpContextBase; GetOrDefaultItem
 * only reads. AddReturnUrlParameters writes the cookie on the response, and
 * TryGetReturnUrlParameters reads it on a later request.
 */
using System;
using System.Collections.Specialized;
using System.Web;

namespace RentaRel.Framework.Mvc.Extensions
{
    public static class HttpContextExtensions
    {
        /// <summary>
        /// Cookie name shared by the return-URL writer and reader.
        /// </summary>
        private const string Key = "_returnUrlParameters_";

        /// <summary>
        ///     Gets or adds a value to HttpContext dictionary
        /// </summary>
        public static T GetOrAddItem<T>(this HttpContext context, string key, T def)
        {
            // Presence is tested with Contains, so a key stored as null counts as present and is
            // cast rather than replaced.
            if (context.Items.Contains(key))
            {
                return (T)context.Items[key];
            }

            context.Items[key] = def;
            return def;
        }

        /// <summary>
        ///     Gets or adds a value to HttpContext dictionary
        /// </summary>
        public static T GetOrAddItem<T>(this HttpContext context, string key, Func<T> def)
        {
            if (context.Items.Contains(key))
            {
                return (T)context.Items[key];
            }

            // The factory runs only on a miss, so later calls for the same key in this request
            // reuse its result.
            var obj = def.Invoke();
            context.Items[key] = obj;
            return obj;
        }

        /// <summary>
        ///     Gets or adds a value to HttpContext dictionary
        /// </summary>
        public static T GetOrAddItem<T>(this HttpContextBase context, string key, T def)
        {
            if (context.Items.Contains(key))
            {
                return (T)context.Items[key];
            }

            context.Items[key] = def;
            return def;
        }

        /// <summary>
        ///     Gets or adds a value to HttpContext dictionary
        /// </summary>
        public static T GetOrAddItem<T>(this HttpContextBase context, string key, Func<T> def)
        {
            if (context.Items.Contains(key))
            {
                return (T)context.Items[key];
            }

            var obj = def.Invoke();
            context.Items[key] = obj;
            return obj;
        }

        public static T GetOrDefaultItem<T>(this HttpContext context, string key, T def)
        {
            if (!context.Items.Contains(key))
            {
                return def;
            }

            return (T)context.Items[key];
        }

        public static void AddReturnUrlParameters(this HttpContext context, NameValueCollection collection)
        {
            // HttpOnly keeps the cookie away from client script; the value is whatever
            // collection.ToString() returns.
            context.Response.Cookies.Add(new HttpCookie(Key, collection.ToString()) { HttpOnly = true });
        }

        public static bool TryGetReturnUrlParameters(this HttpContext context, out string value)
        {
            var cookie = context.Request.Cookies.Get(Key);
            if (!string.IsNullOrEmpty(cookie?.Value))
            {
                // Removing the cookie from the request collection makes later reads in this
                // request return false; an empty value also counts as absent.
                context.Request.Cookies.Remove(Key);
                value = cookie.Value;
                return true;
            }

            value = null;
            return false;
        }
    }
}

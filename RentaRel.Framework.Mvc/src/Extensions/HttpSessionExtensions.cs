/*
 * Session accessors for HttpSessionStateBase and HttpSessionState that treat a missing session or
 * a null entry as absent and return a default instead.
 */
using System.Web;
using System.Web.SessionState;

namespace RentaRel.Framework.Mvc.Extensions
{
    public static class HttpSessionExtensions
    {
        /// <summary>
        /// A stored value of another type makes the cast throw InvalidCastException instead of
        /// returning def.
        /// </summary>
        public static T GetOrDefault<T>(this HttpSessionStateBase session, string key, T def = default(T))
        {
            if (session != null && session[key] != null)
            {
                return (T)session[key];
            }
            return def;
        }

        /// <summary>
        /// The non-generic form returns null on absence instead of taking a caller default.
        /// </summary>
        public static object GetOrDefault(this HttpSessionStateBase session, string key)
        {
            if (session != null && session[key] != null)
            {
                return session[key];
            }

            return null;
        }

        public static T GetOrDefault<T>(this HttpSessionState session, string key, T def = default(T))
        {
            if (session != null && session[key] != null)
            {
                return (T)session[key];
            }
            return def;
        }

        public static object GetOrDefault(this HttpSessionState session, string key)
        {
            if (session != null && session[key] != null)
            {
                return session[key];
            }

            return null;
        }

        /// <summary>
        /// A null entry counts as missing, so valueToAdd is stored and returned; unlike
        /// GetOrDefault, session itself must not be null.
        /// </summary>
        public static T GetOrAdd<T>(this HttpSessionStateBase session, string key, T valueToAdd)
        {
            var value = session[key];
            if (value != null)
            {
                return (T)value;
            }

            session[key] = valueToAdd;
            return valueToAdd;
        }
    }
}

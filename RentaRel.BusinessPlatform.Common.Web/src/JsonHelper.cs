using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace RentaRel.BusinessPlatform.Common.Web
{
    /// <summary>
    /// Class for helping JSON serialization / deserialization.
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// Shared by every call; both write enums as names instead of numbers. Default drops null
        /// members, WithNulls keeps them.
        /// </summary>
        static readonly JsonSerializerSettings Default = new HelperSerializerSettings();
        static readonly JsonSerializerSettings WithNulls = new HelperSerializerSettings(true);

        private class HelperSerializerSettings : JsonSerializerSettings
        {
            public HelperSerializerSettings(bool withNulls = false)
            {
                Converters.Add(new StringEnumConverter());
                NullValueHandling = withNulls ? NullValueHandling.Include : NullValueHandling.Ignore;
            }
        }

        public static object FromJson(string jsonValue, Type tObject)
        {
           // Uses Json.NET defaults, not the settings above; those still read enum names as well
           // as numbers.
           return JsonConvert.DeserializeObject(jsonValue, tObject);
        }

        /// <summary>
        /// Serializes an AppOBject structure as a JSON string.  This is a convenience function
        /// for calling the Json serialization code in Newtonsoft.Json.
        /// </summary>
        /// <param name="value"> object to be serialized</param>
        /// <returns>the object serialized as JSON</returns>
        public static string ToJson(object value)
        {
            // Null members are omitted: A=1, B=null gives {"A":1}.
            return JsonConvert.SerializeObject(value, Default);
        }

        /// <summary>
        /// Serializes an AppOBject structure as a JSON string, with an option to include nulls.
        /// </summary>
        /// <param name="value"> object to be serialized</param>
        /// <param name="serilizeNull"> true if nulls should be serialized</param>
        /// <returns>the object serialized as JSON</returns>
        public static string ToJson(this object value, bool serilizeNull)
        {
            // With true, A=1, B=null gives {"A":1,"B":null}.
            return JsonConvert.SerializeObject(value, serilizeNull ? WithNulls : Default);
        }


    }

}

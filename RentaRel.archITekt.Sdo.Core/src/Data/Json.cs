/*
 * Newtonsoft.Json wrappers that share one settings object: compact output with camelCase property
 * names. Serializing and deserializing both use it, so property names match in both directions.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace RentaRel.archITekt.Sdo.Core.Data
{
    internal static class Json
    {
        public static readonly JsonSerializerSettings Settings = new()
        {
            Formatting = Formatting.None,
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
        };

        public static T Deserialize<T>(string content)
        {
            return JsonConvert.DeserializeObject<T>(content, Settings);
        }

        public static string Serialize(object item)
        {
            return JsonConvert.SerializeObject(item, Settings);
        }
    }
}

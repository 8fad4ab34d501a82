namespace RentaRel.Scheduler.Client.Libs
{
    /// <summary>
    /// JSON of the Scheduler REST API, written and read with Json.NET.
    /// </summary>
    public static class JsonConvert
    {
        public static string Serialize(object value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value);
        }

        public static T Deserialize<T>(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
        }
    }
}

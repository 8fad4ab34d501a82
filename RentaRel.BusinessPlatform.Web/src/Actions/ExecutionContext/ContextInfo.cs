using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Web.Actions.ExecutionContext
{
    /// <summary>
    /// What an execution context tells of itself (e.g. to diagnostics): its name and named data.
    /// </summary>
    public class ContextInfo
    {
        public string Name { get; set; }

        public Dictionary<string, object> Data { get; } = new Dictionary<string, object>();
    }
}

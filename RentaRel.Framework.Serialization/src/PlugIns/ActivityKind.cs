using System;

namespace RentaRel.Framework.Serialization.PlugIns
{
    /// <summary>
    /// Zastosowanie engine'a w trybie serializacji lub deserializacji
    /// </summary>
    [Flags]
    public enum ActivityKind
    {
        Serialization = 1,
        /// <summary>
        /// Gets the value 2, so Serialization | Deserialization equals 3 and means both activities.
        /// </summary>
        Deserialization
    }
}

/*
 * Holds the aggregates a transformation exposes, plus an optional preview text, and offers factory
 * methods for one, many or no aggregates. Only Many checks names: it rejects any aggregate whose
 * Name is null or empty, while Single stores what it is given. Empty gives a zero-length array
 * rather than null, so callers such as SdoSaver can sort Aggregates without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.Framework.Serialization.PlugIns;
using RentaRel.Framework.Serialization.PlugIns.Xml;

namespace RentaRel.archITekt.Sdo.Core
{
    public class MetaData
    {
        [XmlSealedType(typeof(List<Aggregate>))]
        public IReadOnlyCollection<Aggregate> Aggregates { get; set; }
        public string Preview { get; set; }

        /// <summary>
        /// Wraps one aggregate in a one-element array; the preview may be null, as the overload
        /// below passes.
        /// </summary>
        public static MetaData Single(string preview, Aggregate aggregate)
        {
            var dt = new MetaData();
            dt.Preview = preview;
            dt.Aggregates = new[] { aggregate };
            return dt;

        }
        public static MetaData Single(Aggregate aggregate)
        {
            return Single(null, aggregate);
        }

        public static MetaData Many(IEnumerable<Aggregate> aggregates)
        {
            // Materializes the sequence once, so the name check and the stored collection see the
            // same items even if the source is lazy.
            var list = aggregates.ToList();
            if (list.Any(i => string.IsNullOrEmpty(i.Name)))
            {
                throw new Exception("At least one of aggregates does not have a valid name.");
            }
            return new MetaData() { Aggregates = list };
        }

        public static MetaData Empty()
        {
            return new MetaData() { Aggregates = Array.Empty<Aggregate>() };
        }
    }
}

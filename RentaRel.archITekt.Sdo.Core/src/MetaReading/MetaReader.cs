/*
 * Parses an SDO XML string into a MetaDescription by walking one forward-only XmlReader. The first
 * Meta element supplies file-level attributes, each following Aggregate element becomes an
 * Aggregate with its AggregateOutput children, and a Preview element after the aggregates supplies
 * preview text. Each helper leaves the shared reader where the next one expects to start, so the
 * order of calls and attribute reads matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RentaRel.archITekt.Sdo.Core.Data;

namespace RentaRel.archITekt.Sdo.Core.MetaReading
{
    static class MetaReader
    {
        public static MetaDescription LoadFromSdo(string sdoXml)
        {
            using (var reader = XmlReader.Create(new System.IO.StringReader(sdoXml)))
            {
                if (!reader.ReadToFollowing("Meta")) return null;

                var metaDescription = reader.ReadFileDescription();
                if (metaDescription.Aggregates.Count == 0)
                {
                    return metaDescription;
                }
                else
                {
                    metaDescription.Preview = reader.ReadPreview();
                    return metaDescription;
                }
            }
        }

        private static string ReadPreview(this XmlReader reader)
        {
            // Reads only the element the reader is already on, so if the aggregate loop stopped
            // anywhere but a Preview element the result is null; an empty Preview also yields
            // null.
            var preview = reader.NodeType == XmlNodeType.Element && reader.Name == "Preview"
                ? reader.ReadElementContentAsString()
                : null;

            if (string.IsNullOrEmpty(preview)) return null;

            return preview;
        }

        private static MetaDescription ReadFileDescription(this XmlReader reader)
        {
            var descriptions = new List<Aggregate>();

            // Attributes are read while the reader is still on Meta, before ReadToDescendant moves
            // it; a missing or empty OutputPath or InputDataPath falls back to the given default.
            MetaDescription description = new MetaDescription
            {
                DataSpace    = reader.GetAttribute("DataSpace"),
                OutputPath   = ValueOrDefault(reader.GetAttribute("OutputPath"), "\\Agregaty"),
                InputDataPath = ValueOrDefault(reader.GetAttribute("InputDataPath"), "\\"),
                Aggregates   = descriptions,
                Type = reader.GetAttribute("Type")
            };

            if (!reader.ReadToDescendant("Aggregate")) return description;
            do
            {
                var aggregateDescription = reader.CreateDescription();
                descriptions.Add(aggregateDescription);
                // With OutputsXml empty the reader has not yet left this Aggregate, so it is
                // advanced here to the next element start before the loop test; otherwise the
                // output loop already advanced it.
                if (aggregateDescription.OutputsXml.Count == 0)
                    reader.MoveToNextElement();
            } while (reader.NodeType == XmlNodeType.Element && reader.Name == "Aggregate");

            return description;
        }

        private static Aggregate CreateDescription(this XmlReader reader)
        {
            var type = reader.GetAttribute("Type");
            // The initializer runs in order, so all attributes are read before
            // ReadAggregateOutputs moves the reader, and ToList drains that lazy iterator at once
            // so the reader has advanced before this method returns.
            var aggregate = new Aggregate
            {
                InputXml = reader.GetAttribute("Input"),
                Name = reader.GetAttribute("Name"),
                Hash = reader.GetAttribute("Hash"),
                Description = reader.GetAttribute("Description"),
                Outputs = reader.ReadAggregateOutputs().ToList()
            };
            if (!string.IsNullOrEmpty(type))
                aggregate.TypeXml = type;
            return aggregate;
        }

        private static IEnumerable<AggregateOutput> ReadAggregateOutputs(this XmlReader reader)
        {
            if (!reader.ReadToDescendant("AggregateOutput")) yield break;
            do
            {
                var output = new AggregateOutput
                {
                    Name        = reader.GetAttribute("Name"),
                    TypeXml     = reader.GetAttribute("Type"),
                    Description = reader.GetAttribute("Description")
                };

                yield return output;

                reader.MoveToNextElement();
            } while (reader.NodeType == XmlNodeType.Element && reader.Name == "AggregateOutput");
        }

        /// <summary>
        /// Skips text, whitespace and end tags until the next element start or end of input, so it
        /// can leave the current parent and land on the element after it.
        /// </summary>
        private static void MoveToNextElement(this XmlReader reader)
        {
            while (reader.Read() && reader.NodeType != XmlNodeType.Element) ;
        }

        private static string ValueOrDefault(string value, string defaultValue)
        {
            if (!string.IsNullOrEmpty(value)) return value;
            return defaultValue;
        }
    }
}

/*
 * Reads and writes the top-level state of a transformation file. Load upgrades and deserializes
 * the XML, fills in default paths, resolves the actual and suggested data spaces, and hands the
 * DTO to a caller-supplied model factory. DefaultDescription builds a description for a new file
 * from what the data space's schema contains.
 */
using System;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Transformations;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core
{
    public static class SdoLoader
    {
        public static SdoRootModel Load(string fullName, string suggestedSpace, string content, Func<object, SdoTransformBase> modelLoader, Func<string, IDataSpace> dataSpaceLoader)
        {
            // Null and empty content are both rejected before any XML parsing.
            if (string.IsNullOrEmpty(content)) throw new ArgumentException("Content can not be empty.", nameof(content));

            var desc = LoadFromDescription(content);
            // Files without a meta section still load, with the defaults below.
            var meta = desc.Meta ?? new MetaDescription();
            if (string.IsNullOrEmpty(meta.OutputPath))
            {
                // The default is written back into meta, so it is also what the description
                // receives on the next step.
                meta.OutputPath = "\\Agregaty";
            }

            var sdoDescription = new SdoDescription(meta.DataSpace)
            {
                FullFilePath = fullName,
                OutputPath = new SchemaPath(!string.IsNullOrEmpty(meta.OutputPath) ? meta.OutputPath : "\\Agregaty"),
                InputDataPath = new SchemaPath(!string.IsNullOrEmpty(meta.InputDataPath) ? meta.InputDataPath : "\\"),
            };
            // The loader is called twice, first for the data space named in the file and then for
            // the suggested one, and both calls run before the model factory.
            var dataSpaces = new DataSpaceSet
            {
                Actual = dataSpaceLoader(meta.DataSpace),
                Suggested = dataSpaceLoader(suggestedSpace)
            };
            return new SdoRootModel(dataSpaces,
                sdoDescription,
                modelLoader.Invoke(desc.Value));
        }

        public static TransformationDescription LoadFromDescription(string content)
        {
            // The XML is upgraded before deserialization, so content in an older layout can still
            // map onto TransformationDescription.
            var upgraded = XmlUpgrade.Upgrade(content);
            var desc = Xml.Deserialize<TransformationDescription>(upgraded);
            return desc;
        }

        public static SdoDescription DefaultDescription(string fullName, string dataSpace, Func<string, IDataSpace> dataSpaceLoader)
        {
            var space = dataSpaceLoader.Invoke(dataSpace);
            var schemaRoot = space.LoadSchema().RootRecord;
            // Example: a schema with an \Agregaty record gets that as its output path; otherwise
            // output goes to the schema root.
            var hasAggregatesRecord = schemaRoot.TryResolveElement(new SchemaPath(@"\Agregaty")) != null;
            var hasRootRecord = schemaRoot.TryResolveElement(new SchemaPath(@"\")) != null;
            var desc = new SdoDescription(dataSpace)
            {
                FullFilePath = fullName,
                OutputPath = hasAggregatesRecord ? new SchemaPath(@"\Agregaty") : SchemaPath.Root,
                InputDataPath = hasRootRecord ? new SchemaPath(@"\") : SchemaPath.Root,
            };
            return desc;
        }
    }
}

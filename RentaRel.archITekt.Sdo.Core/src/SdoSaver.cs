/*
 * Serializes a transformation to XML by having its registered type definition convert the model to
 * a DTO and wrapping that DTO with its metadata in a TransformationDescription, the shape
 * SdoLoader.LoadFromDescription reads back.
 */
using System.Linq;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.Transformations;

namespace RentaRel.archITekt.Sdo.Core
{
    public class SdoSaver
    {
        private readonly SdoTypeRegistry _registry;

        public SdoSaver(SdoTypeRegistry registry)
        {
            _registry = registry;
        }

        public string Save(SdoRootModel model)
        {
            var modelType = model.Data.GetType();
            // First takes the earliest definition whose model type equals the runtime type
            // exactly; a model type with no definition makes First throw.
            var dto = _registry.All.First(i => i.ModelType == modelType).SaveToDto(model.Data);
            var desc = new TransformationDescription()
            {
                Value = dto,
                Meta = model.GetMetaData(dto.GetType())
            };
            var xml = Xml.Serialize(desc);
            return xml;
        }

        public string Save(SdoTransformBase sdo, SdoDescription description)
        {
            var modelType = sdo.GetType();
            var dto = _registry.All.First(i => i.ModelType == modelType).SaveToDto(sdo);
            // Models without their own metadata are saved with no aggregates and no preview.
            var meta = (sdo as IWithMetaDescription)?.GetMetaDescription() ?? MetaData.Empty();
            var metaDescription = new MetaDescription
            {
                Aggregates = meta.Aggregates.OrderBy(i => i.Name).ToList(),
                DataSpace = description.DataSpace,
                OutputPath = description.OutputPath.ToString(),
                InputDataPath = description.InputDataPath.ToString(),
                Preview = meta.Preview,
                Type = dto.GetType().Name,
            };

            var desc = new TransformationDescription()
            {
                Value = dto,
                Meta = metaDescription
            };
            var xml = Xml.Serialize(desc);
            return xml;
        }
    }
}

/*
 * Loads runtime transformation descriptions by storage id. One loader reads only entries whose
 * type is "sdo", ignoring case, and returns null for all others. A composite loader asks its
 * loaders in order and returns the first non-null result.
 */
using System;
using System.Linq;
using RentaRel.archITekt.Sdo.Api.Runtime;
using RentaRel.archITekt.Sdo.Core.Services;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces
{
    internal class TransformationLoader : ITransformationLoader
    {
        private readonly IFileProvider _fileProvider;

        public TransformationLoader(IFileProvider fileProvider)
        {
            _fileProvider = fileProvider;
        }

        public RuntimeTransformationDescription LoadOrNull(object storageId)
        {
            if (!string.Equals(_fileProvider.LoadInfo(storageId).Type, "sdo", StringComparison.OrdinalIgnoreCase))
                return null;

            var description = SdoLoader.LoadFromDescription(_fileProvider.LoadContent(storageId));
            // Only Value and Meta are carried over from the loaded description.
            return new RuntimeTransformationDescription {Value = description.Value, Meta = description.Meta};
        }
    }

    internal class CompositeTransformationLoader : ITransformationLoader
    {
        private readonly ITransformationLoader[] _loaders;

        public CompositeTransformationLoader(params ITransformationLoader[] loaders)
        {
            _loaders = loaders;
        }

        public RuntimeTransformationDescription LoadOrNull(object storageId)
        {
            // Select is lazy, so loaders after the first non-null result are never called. With no
            // loaders, or no hit, the result is null.
            return _loaders.Select(i => i.LoadOrNull(storageId)).FirstOrDefault(i => i != null);
        }
    }
}

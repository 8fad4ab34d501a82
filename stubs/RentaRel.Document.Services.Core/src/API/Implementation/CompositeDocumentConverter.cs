// Stands in for RentaRel.Document.Services.Core.API.Implementation.CompositeDocumentConverter: hands a
// conversion to the first of its converters that produces the asked format.
using System;
using System.Linq;
using RentaRel.Document.Services.Api.Conversion;

namespace RentaRel.Document.Services.Core.API.Implementation
{
    /// <summary>
    /// Tries its converters in order; disposing disposes them.
    /// </summary>
    public class CompositeDocumentConverter : IDocumentConverter, IDisposable
    {
        private readonly IDocumentConverter[] _converters;

        public CompositeDocumentConverter(IDocumentConverter[] converters)
        {
            _converters = converters;
        }

        public bool CanConvert(ConversionFormat outputFormat)
        {
            return _converters.Any(c => c.CanConvert(outputFormat));
        }

        public byte[] Convert(byte[] document, ConversionFormat outputFormat)
        {
            var converter = _converters.FirstOrDefault(c => c.CanConvert(outputFormat));
            if (converter == null)
                throw new NotSupportedException("No converter produces the format " + outputFormat + ".");
            return converter.Convert(document, outputFormat);
        }

        public void Dispose()
        {
            foreach (var converter in _converters.OfType<IDisposable>())
                converter.Dispose();
        }
    }
}

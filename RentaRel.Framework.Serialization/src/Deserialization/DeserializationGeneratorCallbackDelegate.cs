namespace RentaRel.Framework.Serialization.Deserialization
{
    /// <summary>
    /// Callback invoked while a deserialization method is being generated.
    /// </summary>
    /// <param name="a_ctx">Context of the generated deserialization.</param>
    internal delegate void DeserializationGeneratorCallbackDelegate(DeserializationGenerationContext a_ctx);
}

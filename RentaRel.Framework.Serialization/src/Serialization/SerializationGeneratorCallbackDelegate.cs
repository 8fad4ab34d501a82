namespace RentaRel.Framework.Serialization.Serialization
{
    /// <summary>
    /// Represents callback method to which serializer invokes some method of serialization method generator. It can indicate
    /// type information provider to serialize any additional member informations.
    /// </summary>
    /// <param name="a_ctx">Context containing all important informations to serialize this value.</param>
    public delegate void SerializationGeneratorCallbackDelegate(SerializationGenerationContext a_ctx);

}

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities.Services.Wcf.ServiceGeneration
{
  /// <summary>
  /// Serializer mode used on NLB messages
  /// </summary>
  internal enum SerializerMode
  {
    /// <summary>
    /// Unspecified
    /// </summary>
    Default,
    /// <summary>
    /// Automatically choose serialization 
    /// </summary>
    Auto,
    /// <summary>
    /// Native WCF serialization mechanism
    /// </summary>
    DataContractSerializer,
    /// <summary>
    /// XML Serialization
    /// </summary>
    XmlSerializer
  }

  /// <summary>
  /// The two modes are sync and task.
  /// </summary>
  internal enum SuppressionMode
  {
    SuppressSync,
    SuppressTask
  }
}

using System;
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Forms.Configuration
{
  /// <summary>
  /// The forms' configuration an application element gives (the web's maps control definitions to its controls).
  /// </summary>
  public abstract class FormsConfigurationProvider : IFormsConfiguration
  {
    public abstract Dictionary<Type, Type> ControlDefinitionMappings { get; }
  }
}

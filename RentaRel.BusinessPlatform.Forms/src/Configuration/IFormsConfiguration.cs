using System;
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Forms.Configuration
{
  /// <summary>
  /// The forms' configuration: which control class renders each control definition type.
  /// </summary>
  public interface IFormsConfiguration
  {
    Dictionary<Type, Type> ControlDefinitionMappings { get; }
  }
}

/*
 * The root control of a form exposes, beside its rights settings, the version of its data
 * structure, its first mapping, its form-wide rules and its page script.
 */
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Forms.ControlInterfaces {
  /// <summary>
  /// The main (root) control of a form definition.
  /// </summary>
  public interface IMainForm : IRightsConfigurable {
    DynamicValue<VersionId> DataSource { get; }

    bool UseNewDataStructures { get; }

    VtsSchemaMapInPlace InitialMapping { get; }

    /// <summary>
    /// A rule without its own PreAction is checked as itself beforehand.
    /// </summary>
    List<RelationValues> FormValidation { get; }

    string JavaScriptOnPage { get; }
  }
}

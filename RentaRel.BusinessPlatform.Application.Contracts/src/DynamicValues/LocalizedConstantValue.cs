using System;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Application.Contracts.DynamicValues {
  /// <summary>
  /// A text given by its localization entry: the entry's text in the current culture.
  /// </summary>
  [Serializable]
  public class LocalizedConstantValue : DynamicValue<string> {
    /// <summary>
    /// Gets or sets the localization entry.
    /// </summary>
    public VersionId LocalizedEntryId { get; set; }

    protected override string GetValueInternal(IDynamicValueContext a_context) => ToString();

    public override string ToString() => Localization.Get(LocalizedEntryId.Id);
  }
}

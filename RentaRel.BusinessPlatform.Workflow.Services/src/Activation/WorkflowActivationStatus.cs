/*
 * Byte-backed states of an activation request. The handler and the create services compare against
 * New and Started to decide whether to save, reclaim, start or reject a request.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.Activation
{
  using System;
  using System.ComponentModel;
  using RentaRel.Framework.ComponentModel.LocalizedAttributes;
  using RentaRel.Framework.ComponentModel.TypeConverters;

  /// <summary>
  /// Display text for each value comes from the resource key given in its LocalizedDescription.
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(EnumTypeConverter))]
  public enum WorkflowActivationStatus : byte
  {
    /// <summary>
    /// Nowe
    /// </summary>
    [LocalizedDescription("Zakolejkowany", typeof(Resources.Lang.WorkflowServices))]
    New = 0x00,
    /// <summary>
    /// W trakcie
    /// </summary>
    [LocalizedDescription("Uruchomiony", typeof(Resources.Lang.WorkflowServices))]
    Started = 0x08,
    /// <summary>
    /// Blad
    /// </summary>
    [LocalizedDescription("Blad", typeof(Resources.Lang.WorkflowServices))]
    Error = 0x10
  }
}

using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Guts.CustomEventsFramework;
using RentaRel.archITekt.Core.Data;
using RentaRel.archITekt.Core.Integrity;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;

namespace RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract
{
  /// <summary>
  /// A control of a stored form definition: its place in the form's grid, its visibility and styles. The form
  /// builds the web control mapped to the definition's type from it.
  /// </summary>
  [Serializable]
  public abstract class ControlDefinition : IBaseControl, IIntegrity
  {
    public Guid Id { get; set; } = Guid.NewGuid();

    public string Name { get; set; }

    public int Column { get; set; }

    public int ColumnSpan { get; set; } = 1;

    public int Row { get; set; }

    public int RowSpan { get; set; } = 1;

    public DynamicValue<bool> IsVisible { get; set; } = new EmptyValue<bool>();

    public HidingMode ControlHidingMode { get; set; }

    public DynamicValue<string> Styles { get; set; }

    public DynamicValue<ReadOnlyMode> IsReadOnly { get; set; } = new EmptyValue<ReadOnlyMode>();

    public int TabOrder { get; set; }

    public List<CustomEvent> CustomEvents { get; set; } = new List<CustomEvent>();

    /// <summary>
    /// The record of the control's own settings that formulas read through the CTL tree.
    /// </summary>
    [NonSerialized] private RecordSpec m_ctlTree;

    public RecordSpecF CtlTree => m_ctlTree ?? (m_ctlTree = CtlTreeSpec.For(GetType()));

    [NonSerialized] private IRecordSpec m_initialMappingsRecordSpec;
    [NonSerialized] private IRecordSpec m_postActionsRecordSpec;

    /// <summary>
    /// The structure of the record as the form's initial mapping leaves it, once the form knows it.
    /// </summary>
    public IRecordSpec InitialMappingsRecordSpec
    {
      get { return m_initialMappingsRecordSpec; }
      set { m_initialMappingsRecordSpec = value; }
    }

    /// <summary>
    /// The structure of the record after the actions run, once the form knows it.
    /// </summary>
    public IRecordSpec PostActionsRecordSpec
    {
      get { return m_postActionsRecordSpec; }
      set { m_postActionsRecordSpec = value; }
    }

    public virtual string DebuggerDisplay => GetType().Name + " '" + Name + "'";

    /// <summary>
    /// Checks the definition; a container checks its controls too.
    /// </summary>
    public virtual IntegrityCheck Check(IntegrityContext a_context)
    {
      return new IntegrityCheck();
    }
  }

  /// <summary>
  /// A container laying its controls out in rows and columns.
  /// </summary>
  [Serializable]
  public abstract class ComplexControlDefinitionBase : ContainerDefinition
  {
    public int ColumnCount { get; set; } = 1;

    public int RowCount { get; set; } = 1;

    public bool RenderContentOnly { get; set; }
  }
}

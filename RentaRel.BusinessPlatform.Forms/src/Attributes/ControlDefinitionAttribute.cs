using System;
using System.ComponentModel.Composition;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;

namespace RentaRel.BusinessPlatform.Forms.Attributes
{
  /// <summary>
  /// What a form control's export tells about it: the control definition type it renders.
  /// </summary>
  public interface IControlDefinitionMetadata
  {
    Type DefinitionType { get; }
  }

  /// <summary>
  /// Exports a form control (as <see cref="IBaseControl"/>) for the control definition type it renders; the web site
  /// maps each definition type to its control through these exports.
  /// </summary>
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public class ControlDefinitionAttribute : ExportAttribute, IControlDefinitionMetadata
  {
    public ControlDefinitionAttribute(Type a_definitionType) : base(typeof(IBaseControl))
    {
      DefinitionType = a_definitionType;
    }

    public Type DefinitionType { get; }
  }

  /// <summary>
  /// Marks a member that the formula editor offers.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
  public class VisibleInFormulaEditorAttribute : Attribute
  {
  }
}

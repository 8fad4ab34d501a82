// Stands in for VTS2.Core.Blocks.PortInfoAttribute, which marks the port fields of a VTS2 block.
using System;

namespace VTS2.Core.Blocks {
  /// <summary>
  /// Marks a <see cref="Links.LinkPort"/> field of a block as one of its ports.
  /// </summary>
  [AttributeUsage(AttributeTargets.Field)]
  public class PortInfoAttribute : Attribute {
    /// <summary>
    /// The direction of a port.
    /// </summary>
    public enum IO {
      Inport,
      Outport
    }

    public PortInfoAttribute(IO a_direction) {
      Direction = a_direction;
    }

    /// <summary>
    /// Gets the direction.
    /// </summary>
    public IO Direction { get; }
  }
}

using System;

namespace RentaRel.BusinessPlatform.Core {
  /// <summary>
  /// Elements of the business platform that configurations, services and components are meant
  /// for. The name of a member is the target string the composition stages of
  /// <c>RentaRel.Framework.Composition</c> match on (e.g. <c>PlatformElementType.Server.ToString()</c>);
  /// each member is one bit, so that a metadata attribute can name several elements at once.
  /// </summary>
  [Flags]
  public enum PlatformElementType {
    /// <summary>
    /// The services hosting service (RentaRel.ServiceHost).
    /// </summary>
    Server = 0x1,
  }
}

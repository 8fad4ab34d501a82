using System;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.Communication.Messages {
  /// <summary>
  /// Sent by a component to the services host when it joins.
  /// </summary>
  [Serializable]
  public sealed class RegisterComponentMessage : Message {
    public ComponentInfo ComponentInfo { get; set; }

    public override string ToString() {
      return string.Format("{0} ({1})", base.ToString(), ComponentInfo);
    }
  }

  /// <summary>
  /// Sent by a component to the services host when it leaves.
  /// </summary>
  [Serializable]
  public sealed class UnregisterComponentMessage : Message {
    public ComponentInfo ComponentInfo { get; set; }

    public override string ToString() {
      return string.Format("{0} ({1})", base.ToString(), ComponentInfo);
    }
  }

  /// <summary>
  /// The services host's answer to a <see cref="RegisterComponentMessage"/>.
  /// </summary>
  [Serializable]
  public sealed class ComponentRegisteredMessage : Message, IConfigurationMessage {
  }

  /// <summary>
  /// Tells that the connection to a component (or, on a component, to the services host) was lost.
  /// </summary>
  [Serializable]
  public sealed class ComponentDisconnectedMessage : Message {
    public ComponentInfo ComponentInfo { get; set; }

    public override string ToString() {
      return string.Format("{0} ({1})", base.ToString(), ComponentInfo);
    }
  }
}

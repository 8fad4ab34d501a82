using System;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.Services {
  /// <summary>
  /// Describes a component of the load-balanced network. Its <see cref="Address"/> is the identity under which
  /// the services host's router reaches the component.
  /// </summary>
  [Serializable]
  public class ComponentInfo {
    #region Fields

    private string m_address;

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the component's name, unique in the network.
    /// </summary>
    public string Name { get; set; }

    public ComponentType ComponentType { get; set; }

    /// <summary>
    /// Gets or sets the id of the runtime that owns the component's work (workers only).
    /// </summary>
    public Guid? OwnerId { get; set; }

    /// <summary>
    /// Gets or sets the component's address; unless set it is the component's name.
    /// </summary>
    public string Address {
      get { return m_address ?? Name; }
      set { m_address = value; }
    }

    /// <summary>
    /// Tells whether the component takes tasks.
    /// </summary>
    public bool IsWorker => ComponentType == ComponentType.Worker;

    #endregion

    public override string ToString() {
      return string.Format("{0} ({1}, {2})", Name, ComponentType, Address);
    }
  }
}

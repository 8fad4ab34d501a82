using System.Collections.Generic;
using System.Linq;
using ZeroMQ;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions {
  /// <summary>
  /// A <see cref="Message"/> with the address frames that route it. The first address names the peer a
  /// router socket sends the envelope to; a router socket that receives an envelope puts the sender's
  /// identity in front of the addresses.
  /// </summary>
  public class Envelope {
    #region Fields

    private readonly List<Frame> m_addresses = new List<Frame>();

    #endregion

    #region Constructors

    public Envelope() { }

    public Envelope(Message a_message) {
      Message = a_message;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the message carried.
    /// </summary>
    public Message Message { get; set; }

    /// <summary>
    /// Gets the address frames, the first one first.
    /// </summary>
    public IList<Frame> Addresses => m_addresses;

    /// <summary>
    /// Gets the first address frame, or <see langword="null"/> when the envelope has none.
    /// </summary>
    public Frame FirstAddress => m_addresses.FirstOrDefault();

    #endregion

    #region Methods

    /// <summary>
    /// Adds an address frame after the ones the envelope already has.
    /// </summary>
    public void AddAddress(Frame a_address) {
      m_addresses.Add(a_address);
    }

    public override string ToString() {
      return string.Format("{0} [{1}]", Message, string.Join(",", m_addresses.Select(a_address => a_address.GetString())));
    }

    #endregion
  }
}

using System.Collections.Generic;

namespace RentaRel.Framework.UserMessages.MessageContainer
{
  /// <summary>
  /// Messages and codes gathered for the user during one unit of work (a web request, when
  /// MessageCodeContainerLoaderWeb hands it out), kept in the order they were added.
  /// </summary>
  public class MessageCodeContainer
  {
    #region Fields
    private readonly List<string> m_messages = new List<string>();
    private readonly List<string> m_codes = new List<string>();
    #endregion

    #region Properties
    public IList<string> Messages
    {
      get { return m_messages; }
    }

    public IList<string> Codes
    {
      get { return m_codes; }
    }
    #endregion
  }
}

using System.Collections.Generic;

namespace RentaRel.Framework.UserMessages.MessageContainer
{
  /// <summary>
  /// Static access to the current container; the loader registered in ObjectBuilder for
  /// IMessageCodeContainerLoader decides where the container lives.
  /// </summary>
  public static class MessageCodeMechanism
  {
    #region Public methods
    public static void AddMessage(string a_message)
    {
      Container.Messages.Add(a_message);
    }

    public static void AddCode(string a_code)
    {
      Container.Codes.Add(a_code);
    }

    /// <summary>
    /// Clears both the messages and the codes.
    /// </summary>
    public static void ClearMessages()
    {
      MessageCodeContainer container = Container;
      container.Messages.Clear();
      container.Codes.Clear();
    }
    #endregion

    #region Properties
    public static IEnumerable<string> CurrentMessages
    {
      get { return Container.Messages; }
    }

    public static IEnumerable<string> CurrentCodes
    {
      get { return Container.Codes; }
    }

    public static bool ContainsMessages
    {
      get { return Container.Messages.Count > 0; }
    }
    #endregion

    #region Private members
    private static MessageCodeContainer Container
    {
      get { return ObjectBuilder.GetInstance<IMessageCodeContainerLoader>().RetrieveMessageCodeContainer(); }
    }
    #endregion
  }
}

using RentaRel.Framework.UserMessages.Common;

namespace RentaRel.Framework.UserMessages
{
  /// <summary>
  /// Shows a message through the message manager registered for the current user.
  /// </summary>
  public static class UserMessage
  {
    private static IMessageManager Manager => ObjectBuilder.GetInstance<IMessageManager>();

    public static UserMessageResult ShowError(string a_text) => Manager.ShowError(a_text);

    public static UserMessageResult ShowWarning(string a_text) => Manager.ShowWarning(a_text);

    public static UserMessageResult ShowShield(string a_text) => Manager.ShowShield(a_text);

    public static UserMessageResult ShowInfo(string a_text) => Manager.ShowInfo(a_text);
  }
}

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

    /// <summary>
    /// With a title (and details): the title heads the text, the details follow it; empty parts are left out.
    /// </summary>
    public static UserMessageResult ShowError(string a_text, string a_title) => Manager.ShowError(Compose(a_title, a_text));

    public static UserMessageResult ShowWarning(string a_text, string a_title) => Manager.ShowWarning(Compose(a_title, a_text));

    public static UserMessageResult ShowError(string a_text, string a_details, string a_title) => Manager.ShowError(Compose(a_title, a_text, a_details));

    public static UserMessageResult ShowInfo(string a_text, string a_details, string a_title) => Manager.ShowInfo(Compose(a_title, a_text, a_details));

    private static string Compose(params string[] a_parts) => string.Join(" ", System.Array.FindAll(a_parts, p => !string.IsNullOrEmpty(p)));
  }
}

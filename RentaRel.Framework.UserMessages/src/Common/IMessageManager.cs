namespace RentaRel.Framework.UserMessages.Common
{
  /// <summary>
  /// Shows messages to the user of the current request (a page, a window).
  /// </summary>
  public interface IMessageManager
  {
    UserMessageResult ShowError(string text);

    UserMessageResult ShowWarning(string text);

    UserMessageResult ShowShield(string text);

    UserMessageResult ShowInfo(string text);

    UserMessageResult ShowQuestion(string text);
  }
}

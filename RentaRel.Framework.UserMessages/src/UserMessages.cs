using System;

namespace RentaRel.Framework.UserMessages
{
  /// <summary>
  /// The kinds of message shown to a user.
  /// </summary>
  public enum UserMessageType
  {
    Info,
    Warning,
    Error
  }

  /// <summary>
  /// How the user answered a message.
  /// </summary>
  public enum UserMessageResult
  {
    Ok,
    OK = Ok,
    Cancel
  }

  /// <summary>
  /// A message for the user: its kind and text.
  /// </summary>
  [Serializable]
  public class UserMessageInfo
  {
    public UserMessageType MessageType { get; set; }

    public string UserText { get; set; }
  }

  /// <summary>
  /// Shows messages to the user in the way of the element it runs in (a window, a page, a log).
  /// </summary>
  public interface IPresenter
  {
    void FillData(string a_data);

    void FillData(Exception a_exception);

    void FillData(UserMessageInfo a_userMessageInfo);

    UserMessageResult Show();
  }
}

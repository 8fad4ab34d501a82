using System.Collections.Generic;
using RentaRel.Framework.UserMessages;
using RentaRel.Framework.UserMessages.Common;

namespace RentaRel.Tests.BusinessPlatformWeb {
  /// <summary>The page's user messages as the action tests see them: the text of each message shown, in order.</summary>
  public abstract class ShownMessages : IMessageManager {
    protected readonly List<string> m_shown = new List<string>();
    public UserMessageResult ShowError(string a_text) => Show(a_text);
    public UserMessageResult ShowWarning(string a_text) => Show(a_text);
    public UserMessageResult ShowShield(string a_text) => Show(a_text);
    public UserMessageResult ShowInfo(string a_text) => Show(a_text);
    public UserMessageResult ShowQuestion(string a_text) => Show(a_text);
    private UserMessageResult Show(string a_text) { m_shown.Add(a_text); return UserMessageResult.Ok; }
  }
}

using System;
using RentaRel.Framework.UserMessages.MessageContainer;

namespace RentaRel.Framework.UserMessages.Web
{
  /// <summary>
  /// Shows a message on the web: it goes into the request's message container, from which the page
  /// displays it; the answer is always Ok.
  /// </summary>
  public class WebPresenter : IPresenter
  {
    private string m_text;

    public void FillData(string a_data) => m_text = a_data;

    public void FillData(Exception a_exception) => m_text = a_exception.Message;

    public void FillData(UserMessageInfo a_userMessageInfo) => m_text = a_userMessageInfo.UserText;

    public UserMessageResult Show()
    {
      MessageCodeMechanism.AddMessage(m_text);
      return UserMessageResult.Ok;
    }
  }
}

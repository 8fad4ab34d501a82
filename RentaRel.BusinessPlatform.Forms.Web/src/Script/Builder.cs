/*
 * Builds JavaScript as strings. Code can be wrapped in a script tag, in a jQuery document-ready
 * callback, or in both (ready wrapper inside the tag). It can also format a call to a client-side
 * VBP function.
 */
namespace RentaRel.BusinessPlatform.Forms.Web.Script
{
  public static class Builder
  {
    public static string ScriptTagWrap(string a_javaScriptCode)
    {
      return ("<script language='javascript' type='text/javascript'>"
      + a_javaScriptCode
      + "</script>");
    }

    public static string DocumentReadyWrap(string a_javaScriptCode)
    {
      return ("$(function(){"
      + a_javaScriptCode
      + "});");
    }

    public static string FullWrap(string a_javaScriptCode)
    {
      return ScriptTagWrap(DocumentReadyWrap(a_javaScriptCode));
    }

    public static class VBP
    {

      public static string ActivateListForTab(string a_listId, string a_tabId, int a_tabIndex, bool isInit)
      {
        // Example: ("l","t",2,true) gives VBP.ActivateListForTabCliendIds('l','t',2,1); and with
        // isInit false the fourth argument is left out.
        return string.Format("VBP.ActivateListForTabCliendIds('{0}','{1}',{2}{3});", a_listId, a_tabId, a_tabIndex, isInit ? ",1" : "");
      }
    }
  }
}

/*
 * Extends the ASP.NET Login control so the password may be left blank. After the base control
 * builds its layout, the password's required-field validator is switched off on both server and
 * client whenever EnableEmptyPassword is true.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.AuthorizationProviders.Impl.Web.CommonControls
{
  /// <summary>
  /// Kontrolka logowania użytkownika
  /// </summary>
  [ToolboxData( "<{0}:LogOnControl runat=server></{0}:LogOnControl>" )]
  public class LogOnControl : Login
  {
    #region Private const fields
    private const string PASSWORD_REQUIRED_VALIDATOR_ID = "PasswordRequired";
    #endregion

    #region Private fields
    /// <summary>
    /// Wartość true jeżeli włączona jest możliwość wprowadzenie pustego hasła
    /// </summary>
    private bool m_bEnableEmptyPassword = true;
    #endregion

    #region Public methods
    /// <summary>
    /// Włącza możliwość wprowadzenie pustego hasła
    /// </summary>
    public bool EnableEmptyPassword
    {
      get
      {
        return m_bEnableEmptyPassword;
      }
      set
      {
        m_bEnableEmptyPassword = value;
      }
    }
    #endregion

    #region Protected methods
    protected override void CreateChildControls()
    {
      // Must run first, because the validator is found by ID among the controls it creates.
      base.CreateChildControls();

      ( ( RequiredFieldValidator )( FindControl( PASSWORD_REQUIRED_VALIDATOR_ID ) ) ).Enabled = !EnableEmptyPassword;
      ( ( RequiredFieldValidator )( FindControl( PASSWORD_REQUIRED_VALIDATOR_ID ) ) ).EnableClientScript = !EnableEmptyPassword;
    }
    #endregion
  }
}

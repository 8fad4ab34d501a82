/*
 * Extends the ASP.NET ChangePassword control so the required-field checks on the current and new
 * password can be switched off, and makes the change itself by calling the configured membership
 * provider directly. The validators are adjusted right after the base control builds its template.
 * On submit, the provider's result decides whether the success or the error event is raised.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.AuthorizationProviders.Impl.Web.CommonControls
{
  /// <summary>
  /// Kontrolka umożliwiająca zmianę hasła zalogowanego użytkownika
  /// </summary>
  [ToolboxData( "<{0}:ChangePasswordControl runat=server></{0}:ChangePasswordControl>" )]
  public class ChangePasswordControl : ChangePassword
  {
    /// <summary>
    /// These must match the validator IDs in the control's template, because the lookups below use
    /// the found control without a null check.
    /// </summary>
    private const string CURRENT_PASSWORD_REQUIRED_VALIDATOR_ID = "CurrentPasswordRequired";
    private const string NEW_PASSWORD_REQUIRED_VALIDATOR_ID = "NewPasswordRequired";
    private const string CONFIRM_NEW_PASSWORD_REQUIRED_VALIDATOR_ID = "ConfirmNewPasswordRequired";

    #region Public methods
    /// <summary>
    /// Włącza możliwość wprowadzenie pustego bieżącego hasła
    /// </summary>
    public bool EnableBlankCurrentPassword { get; set; }
    /// <summary>
    /// Włącza możliwość wprowadzenie pustego nowego hasła
    /// </summary>
    public bool EnableBlankNewPassword { get; set; }
    #endregion

    #region Protected methods
    protected override void CreateChildControls()
    {
      // Runs first so that the template container and its validators exist before they are looked
      // up by ID.
      base.CreateChildControls();

      ( ( RequiredFieldValidator )( ChangePasswordTemplateContainer.FindControl( CURRENT_PASSWORD_REQUIRED_VALIDATOR_ID ) ) ).Enabled = !EnableBlankCurrentPassword;
      ( ( RequiredFieldValidator )( ChangePasswordTemplateContainer.FindControl( CURRENT_PASSWORD_REQUIRED_VALIDATOR_ID ) ) ).EnableClientScript = !EnableBlankCurrentPassword;
      ( ( RequiredFieldValidator )( ChangePasswordTemplateContainer.FindControl( NEW_PASSWORD_REQUIRED_VALIDATOR_ID ) ) ).Enabled = !EnableBlankNewPassword;
      ( ( RequiredFieldValidator )( ChangePasswordTemplateContainer.FindControl( NEW_PASSWORD_REQUIRED_VALIDATOR_ID ) ) ).EnableClientScript = !EnableBlankNewPassword;
      ( ( RequiredFieldValidator )( ChangePasswordTemplateContainer.FindControl( CONFIRM_NEW_PASSWORD_REQUIRED_VALIDATOR_ID ) ) ).Enabled = !EnableBlankNewPassword;
      ( ( RequiredFieldValidator )( ChangePasswordTemplateContainer.FindControl( CONFIRM_NEW_PASSWORD_REQUIRED_VALIDATOR_ID ) ) ).EnableClientScript = !EnableBlankNewPassword;
    }

    protected override void OnChangingPassword(LoginCancelEventArgs e)
    {
      bool bChange = Membership.Provider.ChangePassword( UserName, CurrentPassword, NewPassword );

      // Cancelling stops the base control from making its own change, so the provider is asked
      // only once per submit.
      e.Cancel = true;
      if( bChange )
      {
        OnChangedPassword( new EventArgs() );
      }
      else
      {
        OnChangePasswordError( new EventArgs() );
      }
    }
    #endregion
  }
}

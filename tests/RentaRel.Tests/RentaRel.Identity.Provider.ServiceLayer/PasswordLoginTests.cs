/*
 * Drives password log-in and password change through the account service layer against the
 * PostgreSQL back end that VipBackEnd prepares. Each test instance gets its own random login and
 * creates an active account with a password through CreateUser. It then calls LogIn or Change, and
 * each of these opens its own data context scope, so every attempt runs on its own. Outcomes are
 * read from the AuthenticationResult flags, from domain events caught during a change, and from
 * direct SQL on the logging and password tables. Dispose deletes every row tied to the login.
 */
using System;
using Account.ServiceLayer;
using Account.ServiceLayer.DataTransfer;
using Account.ServiceLayer.Interfaces;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Environment;
using Vip.DomainModel.Events;
using Xunit;

namespace RentaRel.Tests.Account
{
  /// <summary>
  /// Password log-in through the service layer on PostgreSQL: a user account with a password, then the
  /// attempts the identity provider's AuthenticateService makes, with their history.
  /// </summary>
  public class PasswordLoginTests : IDisposable
  {
    private const string PASSWORD = "Zielony-Kot-2024!";
    /// <summary>
    /// The login is random per instance, so repeated runs do not collide and Dispose can delete by
    /// it.
    /// </summary>
    private readonly string m_login = "login-" + Guid.NewGuid().ToString("N").Substring(0, 10);

    public PasswordLoginTests()
    {
      VipBackEnd.EnsureReady();
    }

    public void Dispose()
    {
      // Child rows go first, because the history and version rows are found through the account's
      // ID, and the subqueries can resolve that ID only while the Account row still exists.
      VipBackEnd.Execute("DELETE FROM AccountLogging WHERE LOG_LOGIN = @p0", m_login);
      VipBackEnd.Execute("DELETE FROM HistoryItem WHERE HI_OBJECT_ID IN (SELECT ACC_ID FROM Account WHERE ACC_NAME = @p0)", m_login);
      VipBackEnd.Execute("DELETE FROM AccountVersion WHERE VER_PARENT_ID IN (SELECT ACC_ID FROM Account WHERE ACC_NAME = @p0)", m_login);
      VipBackEnd.Execute("DELETE FROM Account WHERE ACC_NAME = @p0", m_login);
    }

    private int CreateUser(DateTime a_expiration)
    {
      using (SimpleDataContextManager.CreateScoped())
      {
        var users = ObjectBuilder.GetInstance<IUserAccountServiceLayer>();
        var id = users.CreateNewAccount(m_login, "Nowak", "Jan", "P-" + m_login, "S-" + m_login, "Kraków", "30-001", "Długa", "1", "123", "jan@example.com").Id;
        users.ActivateAccount(id);
        ObjectBuilder.GetInstance<IPasswordAuthenticationServiceLayer>().AddPasswordAuthentication(id, PASSWORD, a_expiration);
        return id;
      }
    }

    private AuthenticationResult LogIn(string a_password)
    {
      using (SimpleDataContextManager.CreateScoped())
      {
        var result = ObjectBuilder.GetInstance<IPasswordAuthenticationServiceLayer>().Authenticate(m_login, a_password, out var userId);
        // The logging date is written only when Authenticate gave back a user id. The logging
        // attempt below is registered on every call, whether or not the login is known.
        if (userId.HasValue)
          ObjectBuilder.GetInstance<IUserAccountServiceLayer>().UpdateLoggingDatePlainSQL(userId.Value, DateTime.UtcNow, result.HasFlag(AuthenticationResult.Success));
        ObjectBuilder.GetInstance<ILoggingServiceLayer>().RegisterLoggingAttempt(m_login, DateTime.UtcNow, result.HasFlag(AuthenticationResult.Success));
        return result;
      }
    }

    /// <summary>A password change as the identity provider's AuthenticateService makes it: the history first.</summary>
    private string Change(string a_old, string a_new)
    {
      var result = "none";
      // The result stays "none" if no event fires. Each registration is disposed when the call
      // ends, so later calls do not write into this closure.
      using (DomainEvents.ChangingPasswordSucces.Register(() => result = "changed"))
      using (DomainEvents.AuthenticationFailed.Register(() => result = "wrong old password"))
      using (DomainEvents.PasswordIsTooCommon.Register(() => result = "common"))
      using (DomainEvents.PasswordDuplicate.Register(() => result = "in history"))
      using (SimpleDataContextManager.CreateScoped())
      {
        var account = ObjectBuilder.GetInstance<IUserAccountServiceLayer>().GetAccountByName(m_login);
        // When ValidatePassword returns false the change call is skipped, so "in history" and
        // "common" can only come from events that ValidatePassword raises.
        if (ObjectBuilder.GetInstance<IPasswordHistoryServiceLayer>().ValidatePassword(account.Id, a_new))
          ObjectBuilder.GetInstance<IPasswordAuthenticationServiceLayer>().ChangePasswordByLogin_WCF(m_login, a_old, a_new, null);
      }
      return result;
    }

    [Fact]
    public void PasswordChangeIsRefusedWhenCommonUsedBeforeOrTheOldOneIsWrong()
    {
      var id = CreateUser(DateTimeApp.Now.AddDays(30));
      const string NEW = "Niebieski-Pies-2025?", THIRD = "Czerwony-Lis-2026!";

      // NEW passes the history check, so the AuthenticationFailed event comes from the change call
      // rejecting the old password.
      Assert.Equal("wrong old password", Change("zle-haslo-123", NEW));
      Assert.Equal("changed", Change(PASSWORD, NEW));
      // A changed password lasts the days PasswordAuthenticationConfig gives (45 in the test configuration).
      var expiration = (DateTime)VipBackEnd.Scalar("SELECT ACCPWD_EXPIRATION_DATE FROM AccountPasswordAuthentication WHERE ACCPWD_ACC_ID = @p0", id);
      // The range of 44 to 46 days around the configured 45 absorbs the time that passes between
      // the change and this read.
      Assert.InRange((expiration - DateTimeApp.Now).TotalDays, 44, 46);
      Assert.Equal("in history", Change(NEW, PASSWORD));
      Assert.Equal("common", Change(NEW, "qwerty123456"));
      Assert.Equal(AuthenticationResult.Success, LogIn(NEW));

      // PasswordHistoryConfig keeps two passwords, so after a third one the first may be taken again.
      Assert.Equal("changed", Change(NEW, THIRD));
      Assert.Equal("changed", Change(THIRD, PASSWORD));
    }

    [Fact]
    public void LogInRightWrongLockedThenExpiredAndItsHistory()
    {
      var id = CreateUser(DateTimeApp.Now.AddDays(30));

      Assert.Equal(AuthenticationResult.Success, LogIn(PASSWORD));
      Assert.NotNull(VipBackEnd.Scalar("SELECT ACCUSR_LAST_SUCESS_LOGGING_DATE FROM AccountUser WHERE ACCUSR_ID = @p0", id) as DateTime?);
      // Four failures in a row after the success lock the account, so the fifth call fails even
      // with the right password.
      for (var i = 0; i < 4; i++)
        Assert.Equal(AuthenticationResult.InvalidLoginOrPassword, LogIn("zle-haslo-" + i));
      Assert.Equal(AuthenticationResult.LoginAttemptLimitReached, LogIn(PASSWORD));
      // There is one row per LogIn call, six in all. Only the first succeeded, since the locked
      // attempt has no Success flag.
      Assert.Equal(6L, VipBackEnd.Scalar("SELECT COUNT(*) FROM AccountLogging WHERE LOG_LOGIN = @p0", m_login));
      Assert.Equal(1L, VipBackEnd.Scalar("SELECT COUNT(*) FROM AccountLogging WHERE LOG_LOGIN = @p0 AND LOG_IS_SUCCESS", m_login));

      using (SimpleDataContextManager.CreateScoped())
        ObjectBuilder.GetInstance<IPasswordAuthenticationServiceLayer>().AddPasswordAuthentication(id, PASSWORD, DateTimeApp.Now.AddDays(-1));
      // Setting the password again with yesterday's expiry lets the log-in through despite the
      // earlier lock, and both flags are set on the result.
      Assert.Equal(AuthenticationResult.Success | AuthenticationResult.ExpiredPassword, LogIn(PASSWORD));

      using (SimpleDataContextManager.CreateScoped())
      {
        // Each password set is kept (by the password history listener), so it cannot be set again.
        var duplicate = false;
        using (DomainEvents.PasswordDuplicate.Register(() => duplicate = true))
          ObjectBuilder.GetInstance<IPasswordHistoryServiceLayer>().ValidatePassword(id, PASSWORD);
        Assert.True(duplicate);
      }
    }
  }
}

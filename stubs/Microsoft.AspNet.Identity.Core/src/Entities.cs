// Stand-in for ASP.NET Identity's core contracts (package Microsoft.AspNet.Identity.Core, not
// served): user and role shapes, external login keys and the result of an identity operation.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AspNet.Identity {
  /// <summary>
  /// A user with a key of type <typeparamref name="TKey"/>.
  /// </summary>
  public interface IUser<out TKey> {
    TKey Id { get; }
    string UserName { get; set; }
  }

  /// <summary>
  /// A user with a string key.
  /// </summary>
  public interface IUser : IUser<string> {
  }

  /// <summary>
  /// A role with a key of type <typeparamref name="TKey"/>.
  /// </summary>
  public interface IRole<out TKey> {
    TKey Id { get; }
    string Name { get; set; }
  }

  /// <summary>
  /// A role with a string key.
  /// </summary>
  public interface IRole : IRole<string> {
  }

  /// <summary>
  /// Identifies a user at an external sign-in provider.
  /// </summary>
  public sealed class UserLoginInfo {
    public UserLoginInfo(string a_loginProvider, string a_providerKey) {
      LoginProvider = a_loginProvider;
      ProviderKey = a_providerKey;
    }

    public string LoginProvider { get; set; }
    public string ProviderKey { get; set; }
  }

  /// <summary>
  /// The outcome of an identity operation: success, or the error texts.
  /// </summary>
  public class IdentityResult {
    private static readonly IdentityResult Sm_success = new IdentityResult(true);

    /// <summary>
    /// A failed result with the given errors.
    /// </summary>
    public IdentityResult(params string[] a_errors) : this((IEnumerable<string>)a_errors) {
    }

    /// <summary>
    /// A failed result with the given errors.
    /// </summary>
    public IdentityResult(IEnumerable<string> a_errors) {
      Errors = (a_errors ?? Enumerable.Empty<string>()).ToList();
      Succeeded = false;
    }

    protected IdentityResult(bool a_success) {
      Succeeded = a_success;
      Errors = new string[0];
    }

    public bool Succeeded { get; private set; }
    public IEnumerable<string> Errors { get; private set; }

    public static IdentityResult Success => Sm_success;

    public static IdentityResult Failed(params string[] a_errors) => new IdentityResult(a_errors);
  }

  /// <summary>
  /// Names of the authentication types the sign-in code uses.
  /// </summary>
  public static class DefaultAuthenticationTypes {
    public const string ApplicationCookie = "ApplicationCookie";
    public const string ExternalCookie = "ExternalCookie";
    public const string ExternalBearer = "ExternalBearer";
    public const string TwoFactorCookie = "TwoFactorCookie";
    public const string TwoFactorRememberBrowserCookie = "TwoFactorRememberBrowser";
  }
}

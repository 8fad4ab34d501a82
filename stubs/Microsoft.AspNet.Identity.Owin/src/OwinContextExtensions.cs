// Stand-in for ASP.NET Identity's OWIN integration (package Microsoft.AspNet.Identity.Owin, not
// served): objects kept per request in the OWIN environment under a key made from their type.
using System;
using Microsoft.Owin;

namespace Microsoft.AspNet.Identity.Owin {
  public static class OwinContextExtensions {
    private const string IDENTITY_KEY_PREFIX = "AspNet.Identity.Owin:";

    private static string GetKey(Type a_type) => IDENTITY_KEY_PREFIX + a_type.AssemblyQualifiedName;

    /// <summary>
    /// The object of type <typeparamref name="T"/> stored in the request's environment, or null.
    /// </summary>
    public static T Get<T>(this IOwinContext a_context) {
      if (a_context == null)
        throw new ArgumentNullException(nameof(a_context));
      return a_context.Get<T>(GetKey(typeof(T)));
    }

    /// <summary>
    /// Stores an object of type <typeparamref name="T"/> in the request's environment.
    /// </summary>
    public static IOwinContext Set<T>(this IOwinContext a_context, T a_value) {
      if (a_context == null)
        throw new ArgumentNullException(nameof(a_context));
      return a_context.Set(GetKey(typeof(T)), a_value);
    }

    /// <summary>
    /// The user manager of type <typeparamref name="TManager"/> stored in the request's environment.
    /// </summary>
    public static TManager GetUserManager<TManager>(this IOwinContext a_context) => a_context.Get<TManager>();
  }
}

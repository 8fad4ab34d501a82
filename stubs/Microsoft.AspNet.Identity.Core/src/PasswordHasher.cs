// Stand-in for ASP.NET Identity's password hashing (package Microsoft.AspNet.Identity.Core, not
// served): salted PBKDF2 hashes, checked in constant time.
using System;
using System.Security.Cryptography;

namespace Microsoft.AspNet.Identity {
  public enum PasswordVerificationResult {
    Failed = 0,
    Success = 1,
    SuccessRehashNeeded = 2
  }

  public interface IPasswordHasher {
    string HashPassword(string a_password);
    PasswordVerificationResult VerifyHashedPassword(string a_hashedPassword, string a_providedPassword);
  }

  /// <summary>
  /// Hashes as Base64 of a version byte, a 16-byte salt and a 32-byte PBKDF2 (HMAC-SHA1, 1000 rounds) key.
  /// </summary>
  public class PasswordHasher : IPasswordHasher {
    private const byte VERSION = 0;
    private const int SALT_SIZE = 16;
    private const int KEY_SIZE = 32;
    private const int ITERATIONS = 1000;

    public virtual string HashPassword(string a_password) {
      if (a_password == null)
        throw new ArgumentNullException(nameof(a_password));
      using (var pbkdf2 = new Rfc2898DeriveBytes(a_password, SALT_SIZE, ITERATIONS)) {
        var result = new byte[1 + SALT_SIZE + KEY_SIZE];
        result[0] = VERSION;
        Buffer.BlockCopy(pbkdf2.Salt, 0, result, 1, SALT_SIZE);
        Buffer.BlockCopy(pbkdf2.GetBytes(KEY_SIZE), 0, result, 1 + SALT_SIZE, KEY_SIZE);
        return Convert.ToBase64String(result);
      }
    }

    public virtual PasswordVerificationResult VerifyHashedPassword(string a_hashedPassword, string a_providedPassword) {
      // A null provided password gives Failed here, whereas ASP.NET Identity's hasher throws
      // ArgumentNullException for it.
      if (a_hashedPassword == null || a_providedPassword == null)
        return PasswordVerificationResult.Failed;
      byte[] stored;
      try {
        stored = Convert.FromBase64String(a_hashedPassword);
      }
      catch (FormatException) {
        return PasswordVerificationResult.Failed;
      }
      if (stored.Length != 1 + SALT_SIZE + KEY_SIZE || stored[0] != VERSION)
        return PasswordVerificationResult.Failed;
      var salt = new byte[SALT_SIZE];
      Buffer.BlockCopy(stored, 1, salt, 0, SALT_SIZE);
      byte[] key;
      using (var pbkdf2 = new Rfc2898DeriveBytes(a_providedPassword, salt, ITERATIONS))
        key = pbkdf2.GetBytes(KEY_SIZE);
      var difference = 0;
      for (var i = 0; i < KEY_SIZE; i++)
        difference |= key[i] ^ stored[1 + SALT_SIZE + i];
      return difference == 0 ? PasswordVerificationResult.Success : PasswordVerificationResult.Failed;
    }
  }
}

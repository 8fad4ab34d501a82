using System;
using System.Text;

namespace RentaRel.Scheduler.Client.Infrastructure
{
    /// <summary>
    /// Reading of the JWT tokens that the Scheduler issues (header.payload.signature, base64url).
    /// </summary>
    public static class JwtTokenHelpers
    {
        /// <summary>
        /// Returns the token's payload: the JSON of its data.
        /// </summary>
        public static string GetPayload(string token)
        {
            var parts = token.Split('.');
            if (parts.Length != 3)
            {
                throw new ArgumentException("Token nie jest tokenem JWT.", nameof(token));
            }

            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            return Encoding.UTF8.GetString(Convert.FromBase64String(payload));
        }
    }
}

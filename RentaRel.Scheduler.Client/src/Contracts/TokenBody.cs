/*
 * Defines the body posted to obtain a token: a secret key plus the user name and permissions the
 * token should carry.
 */
using System.Collections.Generic;

namespace RentaRel.Scheduler.Contracts
{
    public class TokenBody
    {
        public string SecretKey { get; set; }
        public TokenData TokenData { get; set; }
    }
    public class TokenData
    {
        public TokenData()
        {
            // Starts as an empty list, so Permissions is not null unless a caller sets it to null.
            Permissions = new List<Permission>();
        }

        public string UserName { get; set; }
        public IEnumerable<Permission> Permissions { get; set; }
    }   
}

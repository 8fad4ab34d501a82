/*
 * Stored past password of an account: SetPassword hashes a plain password with a fresh salt
 * through PasswordAuthentication.ComputePasswordHash, while Password stores an already hashed
 * value as given. Changed defaults to the current UTC time at construction.
 */
using System;

namespace Vip.DomainModel.Account
{
    public class PasswordHistory
    {
        public virtual int Id { get; protected set; }
        public virtual Account Account { get; set; }

        private string m_PasswordHash;
        public virtual string Password
        {
            get
            {
                return m_PasswordHash;
            }
            set
            {
                m_PasswordHash = value;
            }
        }

        public virtual void SetPassword(string a_password)
        {
            m_PasswordHash =  PasswordAuthentication.ComputePasswordHash(a_password, null);
        }

        public virtual DateTime Changed { get; set; }

        public PasswordHistory()
        {
            Changed = DateTime.UtcNow;
        }
    }
}

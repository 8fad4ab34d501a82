/*
 * Record of one login attempt: the login used, when it happened and whether it succeeded.
 */
using System;

namespace Vip.DomainModel.Account
{
    public class Logging
    {
        public virtual int Id { get; protected set; }
        public virtual string Login { get; set; }
        public virtual DateTime LoginDate { get; set; }
        public virtual bool IsSuccess { get; set; }

        public Logging()
        { }
    }
}

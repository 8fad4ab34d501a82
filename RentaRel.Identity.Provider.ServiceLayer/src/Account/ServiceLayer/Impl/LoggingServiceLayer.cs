/*
 * Stores one login attempt, successful or not, as a Logging row, raises ActionSuccess after the
 * insert and returns the new row's Id.
 */
using System;
using Account.ServiceLayer.Interfaces;
using Vip.DomainModel.Account;
using Vip.DomainModel.Events;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;

namespace Account.ServiceLayer.Impl
{
    public class LoggingServiceLayer :ILoggingServiceLayer
    {
        public int RegisterLoggingAttempt(string a_Login, DateTime a_LoginDate, bool a_IsSuccess)
        {
            
            var logging = new Logging();
            logging.Login = a_Login;
            logging.LoginDate = a_LoginDate;
            logging.IsSuccess = a_IsSuccess;
           
            DataContext.Current().Insert(logging);
            DomainEvents.ActionSuccess.Raise();

            // Id is read only after Insert, so it holds whatever value Insert left on the entity.
            return logging.Id;
        }
    }
}

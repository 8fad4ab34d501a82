/*
 * Finds the most recent successful and the most recent failed login for a login name, each with
 * its own query limited to one row ordered newest first, and passes both dates, or null where no
 * record exists, to a LastLogging object.
 */
using System;
using NHibernate;
using NHibernate.Criterion;
using RentaRel.Framework.Data;
using Vip.DomainModel.Account;
using Vip.DomainModel.IRepositores;
using RentaRel.Framework.Data.Entities.NHibernate5;

namespace Vip.DataAccess.Repositores
{
   public class LoggingRepository : ILoggingRepository
   {
      public LastLogging GetLastLoggingByLoginName(string a_loginName)
      {
         // UniqueResult is safe to use here because BuildCriteria caps each query at one row; it
         // returns null when no record matches.
         Logging lastSuccessful = BuildCriteria(a_loginName, true).UniqueResult<Logging>();
         Logging lastUnsuccessful = BuildCriteria(a_loginName, false).UniqueResult<Logging>();
         var viewModel = new LastLogging();
         viewModel.UpdateLastLoggingData(lastSuccessful == null ? (DateTime?) null : lastSuccessful.LoginDate,
            lastUnsuccessful == null ? (DateTime?) null : lastUnsuccessful.LoginDate);
         return viewModel;
      }

      private static ICriteria BuildCriteria(string a_login, bool a_success)
      {
         ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof (Logging));
         criteria.Add(Restrictions.Eq("Login", a_login));
         criteria.Add(Restrictions.Eq("IsSuccess", a_success));
         // Sorting by LoginDate descending and taking only the first row selects the latest
         // attempt of the requested outcome.
         criteria.AddOrder(Order.Desc("LoginDate")).SetFirstResult(0).SetMaxResults(1);
         return criteria;
      }
   }
}

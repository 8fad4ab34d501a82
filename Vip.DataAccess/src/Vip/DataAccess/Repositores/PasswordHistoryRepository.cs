/*
 * Reads an account's password history. It can list all entries oldest first, or find the entry
 * whose stored hash matches a given plain password. The match check loads every history row of the
 * account and runs PasswordAuthentication on each in memory, so the query itself never compares
 * passwords.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using RentaRel.Framework.Data.Entities.NHibernate5;
using RentaRel.Framework.Data;
using Vip.DomainModel.Account;
using Vip.DomainModel.IRepositores;

namespace Vip.DataAccess.Repositores
{
   public class PasswordHistoryRepository : IPasswordHistoryRepository
   {
      public IList<PasswordHistory> GetByAccountId(int a_accountId)
      {
         ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof (PasswordHistory));
         criteria.Add(Restrictions.Eq("Account.Id", a_accountId));
         // Ascending by Changed puts the oldest password first and the newest last.
         criteria.AddOrder(Order.Asc("Changed"));
         return criteria.List<PasswordHistory>();
      }

      public PasswordHistory GetByAccountIdPassword(int a_accountId, string a_password)
      {
         ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof (PasswordHistory));
         criteria.Add(Restrictions.Eq("Account.Id", a_accountId));
         // Returns the first entry that authenticates, or null if none does. Its cost grows with
         // the number of history rows, since each one is hashed and checked.
         var result = criteria.List<PasswordHistory>()
            .FirstOrDefault(a_historyItem => PasswordMatchesHash(a_password, a_historyItem));
         return result;
      }

      private static bool PasswordMatchesHash(string a_password, PasswordHistory a_historyItem)
      {
        return PasswordAuthentication.FromHistory(a_historyItem).Authenticate(a_password);
      }
   }
}

/*
 * Loads entities of any mapped type T whose Created value is on or after a given date, oldest
 * first, using the session from DataContext.Current().
 */
using System;
using System.Collections.Generic;
using RentaRel.Framework.Data.Entities.NHibernate5;
using NHibernate;
using NHibernate.Criterion;
using History.DomainModel.IRepositories;
using RentaRel.Framework.Data;

namespace History.DataAccess.Repositories
{
    public class VersionRepository : IVersionRepository
    {
        /// <summary>
        /// For example, a date of noon returns the rows created at noon or later, sorted ascending
        /// by Created.
        /// </summary>
        public IList<T> FindByDate<T>(DateTime a_modificationDate) where T : new()
        {
            var crit = BuildCriteria<T>(a_modificationDate, "Created", true);
            return crit.List<T>();
        }
                  
        /// <summary>
        /// The date filter always uses the Created property, and a_sortBy only chooses the order
        /// column. With a null date, all rows of T are returned.
        /// </summary>
        private static ICriteria BuildCriteria<T>(DateTime? a_modificationDate,
                                                  string a_sortBy,
                                                  bool a_ascending)
        {
            var criteria = DataContext.Current().Session().CreateCriteria(typeof(T));

            if (a_modificationDate.HasValue)
            {
                criteria.Add(Restrictions.Ge("Created", a_modificationDate));
            }

            if (!String.IsNullOrEmpty(a_sortBy))
            {
                criteria.AddOrder(new Order(a_sortBy, a_ascending));
            }

            return criteria;
        }

    }
}

/*
 * Reads Setting entities, either one by exact name or all of them, through the session from
 * DataContext.Current().
 */
using System.Collections.Generic;
using RentaRel.Framework.Data.Entities.NHibernate5;
using NHibernate.Criterion;
using UserIntegration.DomainModel;
using UserIntegration.DomainModel.RepositoryInterfaces;
using RentaRel.Framework.Data;
using System.Linq;

namespace UserIntegration.DataAccess.Repositiories
{
    public class SettingRepository : ISettingRepository
    {
        #region ISettingRepository Members

        public Setting GetByName(string a_settingName)
        {
            var criteria =
                DataContext.Current().Session().CreateCriteria(typeof(Setting), "Setting");
            criteria.Add(Restrictions.Eq("Name", a_settingName));

            // Every row with that name is loaded and the first is kept, or null if there is none.
            // There is no ORDER BY, so if names repeat, the database decides which one comes
            // first.
            return criteria.List<Setting>().FirstOrDefault();
        }

        public IEnumerable<Setting> FindAllSettings()
        {
            // Unfiltered HQL, so every setting is returned.
            return DataContext.Current().Session().CreateQuery("from Setting").List<Setting>();
        }

        #endregion
    }

}

/*
 * Runs paged, filtered NHibernate criteria queries over attribute object types on the session from
 * DataContext.Current(). GetAttributesObjects calls BuildCriteria twice with the same filters: one
 * copy gets a row-count projection and fills the total, the other gets paging and ordering and
 * returns the rows. Both queries run on the same current session.
 */
namespace Attribute.DataAccess.Repositories
{
    #region References
    using System;
    using System.Collections;
    using Attribute.DomainModel.IRepositories;
    using RentaRel.Framework.Data;
    using NHibernate;
    using Attribute.DomainModel;
    using Attribute.DataAccess.Utils;
    using NHibernate.Criterion;
    using System.Collections.Generic;
    using RentaRel.Framework.Data.Entities.NHibernate5;

    #endregion

    /// <summary>
    /// Implementation of AttributeConfigurationRepository
    /// </summary>
    public class AttributeConfigurationRepository : IAttributeConfigurationRepository
    {
        #region Methods
       
        ///<inheritdoc/>
        public IEnumerable<AttributeObjectType> GetAttributesObjects(Guid? a_guid, int? a_attributeId, string a_description, int? a_start, int? a_records, string a_order, bool? a_orderBy, out int a_total)
        {
            ICriteria l_criteria = BuildCriteria(a_guid, a_attributeId, a_description);
            // A second criteria is built so that the count ignores paging and ordering; with start
            // 20 and records 10 the total still counts every matching row.
            ICriteria l_totalCriteria = BuildCriteria(a_guid,a_attributeId,a_description).SetProjection(Projections.RowCount());

            // Paging applies only when both start and records are given; either one alone is
            // ignored.
            if (a_start.HasValue && a_records.HasValue)
            {
                l_criteria.SetFirstResult(a_start.Value);
                l_criteria.SetMaxResults(a_records.Value);
            }
            if (!string.IsNullOrEmpty(a_order))
            {
                // A null a_orderBy sorts ascending.
                l_criteria.AddOrder(new Order(a_order, a_orderBy ?? true));
            }

            a_total = l_totalCriteria.UniqueResult<int>();
            return l_criteria.List<AttributeObjectType>();
        }

        private static ICriteria BuildCriteria(Guid? a_guid,int? a_attributeId, string a_description)
        {
            var l_criteria = DataContext.Current().Session().CreateCriteria(typeof(AttributeObjectType));
            if (a_guid.HasValue)
            {
                l_criteria.Add(Restrictions.Eq("ObjectType", a_guid.Value));
            }

            if (a_attributeId.HasValue)
            {
                // Joins the Items association, so only object types that have an item with this Id
                // are kept.
                l_criteria.CreateCriteria("Items").Add(Restrictions.Eq("Id",a_attributeId.Value));   
            }

            if (!string.IsNullOrEmpty(a_description))
            {
                // A trailing '*' turns this into a prefix match; see LikeSearchHelper.
                l_criteria.Add(LikeSearchHelper.GetLikeExpression("Description", a_description));
            }

            return l_criteria;
        }
        #endregion
    }
}

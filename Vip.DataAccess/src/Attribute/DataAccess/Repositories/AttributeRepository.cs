/*
 * Reads attribute items of one object type through an NHibernate criteria on the current session,
 * and inserts new items through DataContext. GetAttributesItem takes the filters from
 * BuildCriteria, then adds optional ordering on a Template property before listing the results.
 */
namespace Attribute.DataAccess.Repositories
{
    #region References

    using System;
    using RentaRel.Framework.Data;
    using Attribute.DomainModel.IRepositories;
    using NHibernate;
    using System.Collections.Generic;
    using NHibernate.Criterion;
    using Attribute.DomainModel;
    using RentaRel.Framework.Data.Entities;
    using RentaRel.Framework.Data.Entities.NHibernate5;

    #endregion

    /// <summary>
    /// Implementation of IAttributeRepository
    /// </summary>
    public class AttributeRepository : IAttributeRepository
    {
        #region Methods

        ///<inheritdoc/>
        public IList<AttributeItem> GetAttributesItem(Guid a_objectType, string a_objectId, bool? a_active, string a_name, object a_value, string a_order, bool? a_orderBy)
        {
            ICriteria l_criteria = BuildCriteria(a_objectType, a_objectId, a_active, a_name, a_value);

            if (!string.IsNullOrEmpty(a_order))
            {
                // a_order names a Template property, so "Name" sorts by Template.Name; a null
                // a_orderBy sorts ascending.
                l_criteria.AddOrder(new Order("Template." + a_order, a_orderBy ?? true));
            }

            return l_criteria.List<AttributeItem>();
        }

        private static ICriteria BuildCriteria(Guid a_objectType, string a_objectId, bool? a_active, string a_name, object a_value)
        {
            var l_criteria = DataContext.Current().Session().CreateCriteria(typeof(AttributeItem));
            if (!string.IsNullOrEmpty(a_objectId))
            {
                l_criteria.Add(Restrictions.Eq("ObjectId", a_objectId));
            }

            // The alias must exist before the "Template." restrictions below, which resolve
            // through it.
            l_criteria.CreateAlias("Template", "Template");

            // Unlike the other filters, the object type restriction is always added.
            l_criteria.CreateCriteria("Template.ObjectType").Add(Restrictions.Eq("ObjectType", a_objectType));

            if (a_active.HasValue)
            {
                l_criteria.Add(Restrictions.Eq("Template.Visible", a_active.Value));
            }
            if (!string.IsNullOrEmpty(a_name))
            {
                l_criteria.Add(Restrictions.Eq("Template.Name", a_name));
            }

            // The value is compared against the column of the first parse that succeeds on its
            // string form: "true" goes to BoolValue, "42" to IntValue, "4.5" to DecimalValue, and
            // "abc" to StringValue. The order matters: int is tried before decimal so whole
            // numbers reach IntValue. A string attribute holding "42" is therefore compared
            // against IntValue, not StringValue.
            if (a_value != null)
            {
                if (bool.TryParse(a_value.ToString(), out var l_bool))
                {
                    l_criteria.Add(Restrictions.Eq("Data.BoolValue", l_bool));
                }

                else if (int.TryParse(a_value.ToString(), out var l_int))
                {
                    l_criteria.Add(Restrictions.Eq("Data.IntValue", l_int));
                }

                else if (decimal.TryParse(a_value.ToString(), out var l_decimal))
                {
                    l_criteria.Add(Restrictions.Eq("Data.DecimalValue", l_decimal));
                }

                else
                {
                    l_criteria.Add(Restrictions.Eq("Data.StringValue", a_value.ToString()));
                }
            }

            return l_criteria;
        }

        /// <summary>
        /// Inserts through DataContext rather than through the session used for reads.
        /// </summary>
        public void Store(AttributeItem a_newObject)
        {
            DataContext.Current().Insert(a_newObject);
        }

        #endregion
    }
}

/*
 * Runs paged, filtered NHibernate criteria queries over attribute templates of one object type.
 * GetAttributes calls BuildCriteria twice with the same filters: one copy gets a row-count
 * projection for the total, and the other gets paging and ordering and returns the templates.
 */
namespace Attribute.DataAccess.Repositories
{
	#region References ...

	using System;
	using RentaRel.Framework.Data;
	using RentaRel.Framework.Data.Entities.NHibernate5;
	using Attribute.DataAccess.Utils;
	using Attribute.DomainModel;
	using Attribute.DomainModel.IRepositories;
	using NHibernate;
	using NHibernate.Criterion;
	using System.Collections.Generic;

	#endregion

	/// <summary>
	/// Implementation of IAttributeTemplateRepository Interface
	/// </summary>
	public class AttributeTemplateRepository : IAttributeTemplateRepository
	{
		#region Methods

		///<inheritdoc/>
		public IEnumerable<AttributeTemplate> GetAttributes(Guid a_objectType, int? a_attributeId, string a_attributeName, bool? a_visible, int? a_start, int? a_records, string a_order, bool? a_orderBy, out int a_total)
		{
			ICriteria l_criteria = BuildCriteria(a_objectType, a_attributeId, a_attributeName, a_visible);
			// Kept separate from l_criteria so the count ignores paging and ordering.
			ICriteria l_totalCriteria = BuildCriteria(a_objectType, a_attributeId, a_attributeName, a_visible).SetProjection(Projections.RowCount());

			// Paging applies only when both values are given.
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
			return l_criteria.List<AttributeTemplate>();
		}

		private static ICriteria BuildCriteria(Guid a_guid, int? a_attributeId, string a_attribueName, bool? a_visible)
		{
			var l_criteria = DataContext.Current().Session().CreateCriteria(typeof(AttributeTemplate));
			if (a_attributeId.HasValue)
			{
				l_criteria.Add(Restrictions.Eq("Id", a_attributeId.Value));	
			}

			if (!string.IsNullOrEmpty(a_attribueName))
			{
				l_criteria.Add(Restrictions.Eq("Name", a_attribueName));
			}

			if (a_visible != null)
			{
				l_criteria.Add(Restrictions.Eq("Visible", a_visible.Value));
			}

			// Always restricts the templates to the given object type by joining the ObjectType
			// association.
			l_criteria.CreateCriteria("ObjectType").Add(Restrictions.Eq("ObjectType", a_guid));

			return l_criteria;
		}

		#endregion
	}
}

/*
 * Records and reads change-history entries for any object identified by an id and a type name.
 * SaveHistoryItem validates its input, builds a HistoryItem and inserts it through the current
 * DataContext. Reads either query HistoryItem directly with NHibernate criteria or hand paged,
 * ordered lookups to the injected repository, wrapping each result in a JoinedHistoryItemDT;
 * result lists can then be turned into a DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Permissions;
using History.DomainModel;
using History.DomainModel.Events;
using History.DomainModel.IRepositories;
using History.ServiceLayer.DataTransfer;
using History.ServiceLayer.Interface;
using NHibernate;
using NHibernate.Criterion;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;
using RentaRel.Framework.Data.Entities.NHibernate5;

namespace History.ServiceLayer.Impl
{
	public class HistoryService : IHistoryService
	{
		private readonly IHistoryItemRepository m_historyRep;


		public HistoryService(IHistoryItemRepository a_historyRep)
		{
			m_historyRep = a_historyRep;
		}

		public void SaveHistoryItem(int a_creator, int a_objectId, string a_objectType, string a_changes)
		{
			// Validation stops at the first problem: an empty type is reported before the changes
			// are checked, and either failure raises a domain event and returns without writing
			// anything.
			if (string.IsNullOrEmpty(a_objectType))
			{
				DomainEvents.EmptyEntityType.Raise();
				return;
			}

			if (string.IsNullOrEmpty(a_changes))
			{
				DomainEvents.EmptyChanges.Raise();
				return;
			}

			using (DataContext.Current().ContinueTransaction())
			{
				HistoryItem historyItem = new HistoryItem();
				// The creation time is taken as UTC at the moment of the call, not supplied by the
				// caller.
				historyItem.SetCreatorInfo(a_creator, DateTime.UtcNow);
				historyItem.SetObjectInfo(a_objectId, a_objectType, a_changes);

				DataContext.Current().Insert(historyItem);
				DomainEvents.ActionSuccess.Raise();
			}
		}

		public IEnumerable<HistoryItem> GetHistoryItemsByParameters(int a_objectId, string a_objectType)
		{
			ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof(HistoryItem));
			// The strings must match mapped HistoryItem property names, and both restrictions
			// apply together, so only items matching both the id and the type are listed.
			criteria.Add(Restrictions.Eq("ObjectId", a_objectId));
			criteria.Add(Restrictions.Eq("ObjectType", a_objectType));

			return criteria.List<HistoryItem>();
		}

		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
		public IEnumerable<JoinedHistoryItemDT> GetHistoryItems(int? a_objectId, string a_objectType,
		                                                        int? a_start, int? a_records, string a_order, bool? a_orderBy,
		                                                        out int a_total)
		{
			// ToList runs the repository query and the conversion inside this call rather than
			// when the caller enumerates the result.
			return
				m_historyRep.GetHistoryItemsByParams(a_objectId, a_objectType, a_start, a_records, a_order, a_orderBy,
				                                     out a_total).Select(o => new JoinedHistoryItemDT(o)).ToList();
		}

		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
		public DataTable GetDataTableHistory<T>(IEnumerable<T> a_historyObjectTypeDts)
		{
			return DataTableConverter.DataTableConverter.ConvertToDataTable(a_historyObjectTypeDts);
		}
	}
}

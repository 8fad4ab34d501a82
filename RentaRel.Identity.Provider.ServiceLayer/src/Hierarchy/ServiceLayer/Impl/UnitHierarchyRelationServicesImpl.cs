/*
 * Publishes and applies versions of unit hierarchy relations for synchronization.
 * GetModifiedObjects finds which relation ids changed since a given time, loads those relations as
 * DTOs and wraps each in a syndication item tagged with its recorded operation. ProcessVersion
 * reads one relation DTO from incoming content and passes it to SaveVersion. On Synchronize or
 * Edit, SaveVersion inserts or updates the relation, and on Delete it removes it. If the
 * hierarchy, subhierarchy or master unit the relation points to is not stored locally, SaveVersion
 * saves nothing and returns Synchronize requests for those objects instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Syndication;
using Hierarchy.DomainModel;
using Hierarchy.DomainModel.Versions;
using Hierarchy.ServiceLayer.Interfaces;
using Hierarchy.ServiceLayer.Utils;
using History.DomainModel;
using History.ServiceLayer.Versions;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;

namespace Hierarchy.ServiceLayer.Impl
{
	/// <summary>
	/// Implementacja us³ugi gwi¹zanej z obiektami UnitHierarchyRelation
	/// </summary>
	public class UnitHierarchyRelationServicesImpl : BaseServiceLayer, IUnitHierarchyRelationServices, IVersionProvider
	{
		/// <summary>
		/// Resolved through ObjectBuilder on each access and used only to build Synchronize
		/// requests for missing hierarchies and units.
		/// </summary>
		private static IHierarchyServices<Unit> HierarchyServices { get { return ObjectBuilder.GetInstance<IHierarchyServices<Unit>>(); } }
		private static IUnitServices UnitServices { get { return ObjectBuilder.GetInstance<IUnitServices>(); } }


		#region IVersionProvider Members

		public override IEnumerable<SyndicationItem> GetModifiedObjects(DateTime a_dateTime)
		{
			var results = new List<SyndicationItem>();
			
			using (DataContext.Current().ContinueTransaction())
			{
				// Keys are relation ids and values are their operations, so the lookup by item.Id
				// below picks the operation for each loaded relation.
				Dictionary<object, Operation> modifiedObjectVerions = GetModifiedIds(BaseServiceLayer.VersionService.GetModifiedObjects<UnitHierarchyRelationVersion>(a_dateTime));
	
				foreach (var item in DataContext.Current().GetByIds<HierarchyRelation<Unit>>(modifiedObjectVerions.Keys).Select(a_item => HierarchyRelationDTFactory.Create(a_item)))
				{
					var syndicationItem = GetSyndicationItem(modifiedObjectVerions[item.Id], typeof (HierarchyRelation<Unit>), item);
					results.Add(syndicationItem);
				}
	
				return results;
			}
		}

        public IEnumerable<SyndicationItem> ProcessVersion(XmlSyndicationContent a_content, Operation a_operation)
        {
			return SaveVersion(a_content.ReadContent<HierarchyRelationDT>(), a_operation);
        }

		private static IEnumerable<SyndicationItem> SaveVersion(HierarchyRelationDT a_hierarchyRelationDt, Operation a_operation)
		{
			var results = new List<SyndicationItem>();

			// Ids of zero or below are rejected before any lookup, so an incoming relation must
			// already carry its stored id.
			if(a_hierarchyRelationDt.Id <= 0)
			{
				throw new ArgumentException("Wersja obiektu powinna być wcześniej zapisana");
			}

			switch (a_operation)
			{
				case Operation.Synchronize:
					case Operation.Edit:
						using (var trans = DataContext.Current().BeginTransaction())
						{
							var insertNew = false;

							// If no row exists, a new HierarchyUnitRelation is built and later
							// inserted; an existing row is tracked and saved with SubmitChanges.
							HierarchyRelation<Unit> item = DataContext.Current().GetById<HierarchyRelation<Unit>>(a_hierarchyRelationDt.Id);
							if (item == null)
							{
								item = new HierarchyUnitRelation();
								insertNew = true;
							}

						
							var subHierarchy = DataContext.Current().GetById<Hierarchy<Unit>>(a_hierarchyRelationDt.SubhierarchyId);
							
							if (subHierarchy == null)
							{
								results.Add(HierarchyServices.GetSyndicationItem(Operation.Synchronize, typeof(Hierarchy<Unit>), new HierarchyDT { Id = a_hierarchyRelationDt.SubhierarchyId }));
							}

							var hierarchy = DataContext.Current().GetById<Hierarchy<Unit>>(a_hierarchyRelationDt.HierarchyId);
						

							if (hierarchy == null)
							{
								results.Add(HierarchyServices.GetSyndicationItem(Operation.Synchronize, typeof(Hierarchy<Unit>), new HierarchyDT { Id = a_hierarchyRelationDt.HierarchyId }));
							}

							var master = DataContext.Current().GetById<Unit>(a_hierarchyRelationDt.MasterId);

							if (master == null)
							{
								results.Add(UnitServices.GetSyndicationItem(Operation.Synchronize, typeof(Unit), new UnitDT { Id = a_hierarchyRelationDt.MasterId }));
							}

							// If any of the three lookups failed, the requests are returned and
							// the transaction is left uncommitted. For example, a missing
							// hierarchy and master yield two items and no write.
							if (results.Count() > 0)
							{
								return results;
							}

							item.Master = master;
							item.SetImportedValues(a_hierarchyRelationDt.Id, hierarchy, subHierarchy);
							if (insertNew)
							{
								DataContext.Current().Insert(item);
							}
							else
							{
								DataContext.Current().SubmitChanges();
							}

							trans.Commit();
						}

						return new List<SyndicationItem>().AsEnumerable<SyndicationItem>();
				case Operation.Delete:
						// An unknown id is ignored; this case and any other operation end by
						// returning an empty list.
						HierarchyRelation<Unit> hu = DataContext.Current().GetById<HierarchyRelation<Unit>>(a_hierarchyRelationDt.Id);
						if (hu != null)
						{
							DataContext.Current().Delete(hu);
						}
						break;
			}
			return results;
		}

		#endregion
	}
}

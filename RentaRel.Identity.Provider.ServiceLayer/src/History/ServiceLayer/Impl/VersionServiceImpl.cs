/*
 * Writes and reads version records for entities. SaveModificationHistory asks the module mappers
 * for a new VersionObject matching the entity's type, stamps it with the operation and the parent
 * id, and inserts it. GetModifiedObjects loads version records for a given time through the
 * repository and returns them as VersionObject.
 */
namespace History.ServiceLayer.Impl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DomainModel;
    using DomainModel.IRepositories;
    using History.ServiceLayer.Versions;
    using Interface;
    using RentaRel.Framework.Data;
    using RentaRel.Framework.Data.Entities;

    public class VersionServiceImpl : IVersionService
    {
        private readonly VersionTypeMapper versionTypeMapper;

        protected IVersionRepository VersionRepository { get; }

        public VersionServiceImpl(IModuleMapper[] a_mappers, IVersionRepository a_versionRepository)
        {
            this.VersionRepository = a_versionRepository;
            this.versionTypeMapper = new VersionTypeMapper(a_mappers);
        }

        public void SaveModificationHistory(System.Type a_entityType, object a_entityId, Operation a_operation)
        {
            // Entity types that no mapper knows yield null, so changes to them leave no version
            // record.
            var versionObject = versionTypeMapper.GetNewObject(a_entityType);
            if (versionObject != null)
            {
                using (DataContext.Current().ContinueTransaction())
                {
                    versionObject.SetOperationType(a_operation);
                    versionObject.SetParent(a_entityId);

                    DataContext.Current().Insert(versionObject);
                }
            }
        }

        public IEnumerable<VersionObject> GetModifiedObjects<T>(DateTime a_dateTime) where T : new()
        {
            var temp = new List<VersionObject>();

            using (var transaction = DataContext.Current().ContinueTransaction())
            {
                var findResults = this.VersionRepository.FindByDate<T>(a_dateTime);
                if (findResults != null)
                {
                    foreach (var results in findResults)
                    {
                        // Assigning to object first lets the explicit cast compile when the
                        // element type is a type parameter; an element that is not a VersionObject
                        // throws InvalidCastException.
                        object versionObject = results;
                        temp.Add((VersionObject)versionObject);
                    }
                }

                // A null result from FindByDate gives an empty list, and the transaction is still
                // committed.
                transaction.Commit();
            }
            return temp.AsEnumerable();
        }
    }
}

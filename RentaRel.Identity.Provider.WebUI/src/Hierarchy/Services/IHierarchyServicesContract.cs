// The WCF service contract that HierarchyServices implements: its public operations, faults as HierarchyServicesFault.
using Hierarchy.DomainModel;
using Hierarchy.ServiceLayer;
using Hierarchy.Services.CreateUnit;
using Hierarchy.Services.GetAccountsForWorkplace;
using Hierarchy.Services.GetHierarchiesForUnit;
using Hierarchy.Services.GetHierarchy;
using Hierarchy.Services.GetSubunitsForUnit;
using Hierarchy.Services.GetUnit;
using Hierarchy.Services.GetWorkplaceForAccount;
using Hierarchy.Services.UpdateUnit;
using ServiceExceptionHandler.Common;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Activation;
using System.ServiceModel;
using System;

namespace Hierarchy.Services
{
    [ServiceContract]
    public interface IHierarchyServicesContract
    {
        /// <summary>
        /// The fault type resolves through the enclosing namespace to
        /// Hierarchy.Services.FaultContracts.HierarchyServicesFault. All four operations declare
        /// this same type.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FaultContracts.HierarchyServicesFault))]
        GetUnitResponse GetUnit(GetUnitRequest a_request);

        [OperationContract]
        [FaultContract(typeof(FaultContracts.HierarchyServicesFault))]
        GetWorkplaceForAccountResponse GetWorkplaceForAccount(GetWorkplaceForAccountRequest a_request);

        /// <summary>
        /// WCF takes the operation name from the method, GetUnitHierarchiesForUnit, not from the
        /// request type. Renaming the method changes the operation that clients call.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FaultContracts.HierarchyServicesFault))]
        GetHierarchiesForUnitResponse GetUnitHierarchiesForUnit(GetHierarchiesForUnitRequest a_request);

        /// <summary>
        /// Clients see this operation as GetPersonHierarchiesForPerson. The same rule applies: its
        /// name follows the method, not its GetHierarchiesForPerson data types.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FaultContracts.HierarchyServicesFault))]
        GetHierarchiesForPersonResponse GetPersonHierarchiesForPerson(GetHierarchiesForPersonRequest a_request);
    }
}

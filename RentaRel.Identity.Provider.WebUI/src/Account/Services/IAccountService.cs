// The WCF service contract that AccountService implements: its public operations, faults as AccountServiceFault.
using Account.ServiceLayer.Interfaces;
using Account.ServiceLayer;
using Account.Services.Contracts.AccountService;
using Account.Services.FaultContracts;
using ServiceExceptionHandler.Common;
using System.Collections.Generic;
using System.Security.Principal;
using System.ServiceModel.Activation;
using System.ServiceModel;

namespace Account.Services
{
    [ServiceContract]
    public interface IAccountService
    {
        /// <summary>
        /// FaultContract lets a FaultException&lt;AccountServiceFault&gt; thrown by the
        /// implementation reach WCF clients with its typed detail. Each operation takes one request
        /// message and returns one response message.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AccountServiceFault))]
        FindAccountResponse FindAccounts(FindAccountsRequest a_request);

        [OperationContract]
        [FaultContract(typeof(AccountServiceFault))]
        GetAccountResponse GetAccount(GetAccountRequest a_request);

        [OperationContract]
        [FaultContract(typeof(AccountServiceFault))]
        GetAccountInfoResponse GetAccountInfo(GetAccountInfoRequest a_request);
    }
}

namespace RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.AccountServiceReference {
    using System.Xml.Serialization;
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="AccountServiceReference.IAccountService")]
    public interface IAccountService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAccountService/FindAccounts", ReplyAction="http://tempuri.org/IAccountService/FindAccountsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.AccountServiceReference.AccountServiceFault), Action="http://tempuri.org/IAccountService/FindAccountsAccountServiceFaultFault", Name="AccountServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Account.Services.FaultContracts")]
        FindAccountResponse FindAccounts(FindAccountsRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAccountService/GetAccount", ReplyAction="http://tempuri.org/IAccountService/GetAccountResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.AccountServiceReference.AccountServiceFault), Action="http://tempuri.org/IAccountService/GetAccountAccountServiceFaultFault", Name="AccountServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Account.Services.FaultContracts")]
        GetAccountResponse GetAccount(GetAccountRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAccountService/GetAccountIfno", ReplyAction="http://tempuri.org/IAccountService/GetAccountIfnoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.AccountServiceReference.AccountServiceFault), Action="http://tempuri.org/IAccountService/GetAccountIfnoAccountServiceFaultFault", Name="AccountServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Account.Services.FaultContracts")]
        GetAccountInfoResponse GetAccountIfno(GetAccountInfoRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAccountService/GetAccountInfoById", ReplyAction="http://tempuri.org/IAccountService/GetAccountInfoByIdResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.AccountServiceReference.AccountServiceFault), Action="http://tempuri.org/IAccountService/GetAccountInfoByIdAccountServiceFaultFault", Name="AccountServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Account.Services.FaultContracts")]
        GetAccountInfoResponse GetAccountInfoById(int a_accountId);
    }
}

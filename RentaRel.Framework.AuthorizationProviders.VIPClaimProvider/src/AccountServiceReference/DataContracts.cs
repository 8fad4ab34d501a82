// Data contracts of the AccountServiceReference service reference: the request, response, fault and data
// transfer types its contract names, shaped after the identity provider's service messages.
namespace RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.AccountServiceReference {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FindAccountsRequest", Namespace="http://schemas.datacontract.org/2004/07/Account.Services.Contracts.AccountService")]
    public partial class FindAccountsRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string City { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> ChunkSize { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int FirstItemIndex { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FirstName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PrimaryId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SecondaryId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Street { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StreetNo { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Surname { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ZipCode { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FindAccountResponse", Namespace="http://schemas.datacontract.org/2004/07/Account.Services.Contracts.AccountService")]
    public partial class FindAccountResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AccountCount { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UserAccountDT[] Accounts { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetAccountRequest", Namespace="http://schemas.datacontract.org/2004/07/Account.Services.Contracts.AccountService")]
    public partial class GetAccountRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccountName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> Id { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PrimaryId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SecondaryId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetAccountResponse", Namespace="http://schemas.datacontract.org/2004/07/Account.Services.Contracts.AccountService")]
    public partial class GetAccountResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UserAccountDT Account { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetAccountInfoRequest", Namespace="http://schemas.datacontract.org/2004/07/Account.Services.Contracts.AccountService")]
    public partial class GetAccountInfoRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccountName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AccountType AccountType { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> Id { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SystemAccountInParams SystemAccount { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UserAccountInParams UserAccount { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SystemAccountInParams", Namespace="http://schemas.datacontract.org/2004/07/Account.Services.Contracts.AccountService")]
    public partial class SystemAccountInParams : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SystemName { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UserAccountInParams", Namespace="http://schemas.datacontract.org/2004/07/Account.Services.Contracts.AccountService")]
    public partial class UserAccountInParams : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PrimaryId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SecondaryId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetAccountInfoResponse", Namespace="http://schemas.datacontract.org/2004/07/Account.Services.Contracts.AccountService")]
    public partial class GetAccountInfoResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AccountType AccountType { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SystemAccountDT SystemAccount { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UserAccountDT UserAccount { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AccountType", Namespace="http://schemas.datacontract.org/2004/07/Account.ServiceLayer")]
    public enum AccountType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CommonUser = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Application = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        All = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UserAccountDT", Namespace="http://schemas.datacontract.org/2004/07/Account.ServiceLayer")]
    public partial class UserAccountDT : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string City { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Email { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FirstName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsActive { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsRemoved { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastFailureLoggingDate { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastSuccessLoggingDate { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> PasswordExpirationDate { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PhoneNumber { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PrimaryId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SecondaryId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Street { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StreetNo { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Surname { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SynchronizationId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ZipCode { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SystemAccountDT", Namespace="http://schemas.datacontract.org/2004/07/Account.ServiceLayer")]
    public partial class SystemAccountDT : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ContactEmail { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ContactFirstName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ContactFullName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ContactPhoneNumber { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ContactSurname { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsActive { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsRemoved { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SystemName { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AccountServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Account.Services.FaultContracts")]
    public partial class AccountServiceFault : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ExceptionMessage { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Hierarchy.ServiceLayer.ProfileToHierarchyService
{
    [DataContract(Name = "GetUnitForUserRequest", Namespace = "http://schemas.datacontract.org/2004/07/ProfileToHierarchy.Services.GetUnitForUser")]
    [Serializable]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public class GetUnitForUserRequest : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AccountNameField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ApplicationIdField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccountName
        {
            get
            {
                return this.AccountNameField;
            }
            set
            {
                if ((object.ReferenceEquals(this.AccountNameField, value) != true))
                {
                    this.AccountNameField = value;
                    this.RaisePropertyChanged("AccountName");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ApplicationId
        {
            get
            {
                return this.ApplicationIdField;
            }
            set
            {
                if ((this.ApplicationIdField.Equals(value) != true))
                {
                    this.ApplicationIdField = value;
                    this.RaisePropertyChanged("ApplicationId");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [DataContract(Name = "UpdateUnitForProfileRequest", Namespace = "http://schemas.datacontract.org/2004/07/ProfileToHierarchy.Services.GetUnitForProfile")]
    [Serializable]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public class UpdateUnitForProfileRequest : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int NewUnitIDField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int OldUnitIDField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int NewUnitID
        {
            get
            {
                return this.NewUnitIDField;
            }
            set
            {
                if ((this.NewUnitIDField.Equals(value) != true))
                {
                    this.NewUnitIDField = value;
                    this.RaisePropertyChanged("NewUnitID");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int OldUnitID
        {
            get
            {
                return this.OldUnitIDField;
            }
            set
            {
                if ((this.OldUnitIDField.Equals(value) != true))
                {
                    this.OldUnitIDField = value;
                    this.RaisePropertyChanged("OldUnitID");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [DataContract(Name = "UpdateUnitForProfileResponse", Namespace = "http://schemas.datacontract.org/2004/07/ProfileToHierarchy.Services.GetUnitForProfile")]
    [Serializable]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public class UpdateUnitForProfileResponse : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsUpdatedField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsUpdated
        {
            get
            {
                return this.IsUpdatedField;
            }
            set
            {
                if ((this.IsUpdatedField.Equals(value) != true))
                {
                    this.IsUpdatedField = value;
                    this.RaisePropertyChanged("IsUpdated");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace Hierarchy.ServiceLayer.ProfileToHierarchyService
{
    /// <summary>
    /// Creates a client for the ProfileToHierarchyService service.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ProfileToHierarchyServicesContractClient : System.ServiceModel.ClientBase<IProfileToHierarchyServicesContract>, IProfileToHierarchyServicesContract
    {
        public ProfileToHierarchyServicesContractClient()
        {
        }

        public ProfileToHierarchyServicesContractClient(string endpointConfigurationName) :
        base(endpointConfigurationName)
        {
        }

        public ProfileToHierarchyServicesContractClient(string endpointConfigurationName, string remoteAddress) :
        base(endpointConfigurationName, remoteAddress)
        {
        }

        public ProfileToHierarchyServicesContractClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
        base(endpointConfigurationName, remoteAddress)
        {
        }

        public ProfileToHierarchyServicesContractClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
        base(binding, remoteAddress)
        {
        }

        public GetUnitForProfileResponse GetUnitForProfile(GetUnitForProfileRequest a_request)
        {
            return Channel.GetUnitForProfile(a_request);
        } 
        
        public GetUnitForUserResponse GetUnitForUser(GetUnitForUserRequest a_request)
        {
            return Channel.GetUnitForUser(a_request);
        }

        public UpdateUnitForProfileResponse UpdateUnit(UpdateUnitForProfileRequest a_request)
        {
            return Channel.UpdateUnit(a_request);
        }
    }
}

/*
 * Data-transfer classes that copy hierarchy domain objects, and their Vip domain variants, into
 * data contracts. Only properties marked DataMember are serialized. Links such as Subordinates,
 * Superior, Workplaces and Path exist only in memory. HierarchyItemDT is filled through setters
 * that return the item, so calls can be chained. UnitRelationDT builds its base RelationDT from
 * the relation's hierarchy, master and slave, and converts each employee to PersonDT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Hierarchy.DomainModel;
using Hierarchy.ServiceLayer.Utils;

namespace Hierarchy.ServiceLayer {
    /// <summary>
    /// Each member is optional in the contract. Both mapping constructors copy the same four
    /// fields.
    /// </summary>
    [DataContract]
    public class AddressDT {
        [DataMember(IsRequired = false)]
        public string City { get; set; }

        [DataMember(IsRequired = false)]
        public string Street { get; set; }

        [DataMember(IsRequired = false)]
        public string StreetNo { get; set; }

        [DataMember(IsRequired = false)]
        public string ZipCode { get; set; }

        public AddressDT() {
        }

        public AddressDT(Address a_address) {
            City = a_address.City;
            Street = a_address.Street;
            StreetNo = a_address.StreetNo;
            ZipCode = a_address.ZipCode;
        }

        /// <summary>
        /// Takes the Vip address type and produces the same shape, so callers get one contract for
        /// both domains.
        /// </summary>
        public AddressDT(Vip.DomainModel.Hierarchy.Address a_address) {
            City = a_address.City;
            Street = a_address.Street;
            StreetNo = a_address.StreetNo;
            ZipCode = a_address.ZipCode;
        }
    }

    /// <summary>
    /// Activated and Published are not data members, so only Id, Name and Roots are serialized.
    /// </summary>
    [DataContract]
    public class HierarchyDT {
        /// <summary>
        /// Starts Roots as an empty list so roots can be added without a null check.
        /// </summary>
        internal HierarchyDT () {
            Roots = new List<HierarchyItemDT>();
        }

        public bool? Activated { get; set; }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public String Name { get; set; }

        public bool? Published { get; set; }

        [DataMember]
        public IList<HierarchyItemDT> Roots { get; set; }
    }

    /// <summary>
    /// Name is the only serialized member. Id, DisplayName, TreeId and the tree links stay in
    /// memory.
    /// </summary>
    [DataContract]
    public class HierarchyItemDT {
        internal HierarchyItemDT () {
            Subordinates = new List<HierarchyItemDT>();
        }

        public HierarchyDT Hierarchy { get; set; }

        public int Id { get; set; }

        public string DisplayName { get; set; }

        [DataMember]
        public String Name { get; set; }

        public IList<HierarchyItemDT> Subordinates { get; set; }

        public int SubordinatesCount { get; set; }

        public HierarchyItemDT Superior { get; set; }

        public string TreeId { get; set; }

        /// <summary>
        /// Returns this so it can be chained with SetObjectInfo.
        /// </summary>
        internal HierarchyItemDT SetItemHierarchy (HierarchyDT a_hierarchy) {
            Hierarchy = a_hierarchy;
            return this;
        }

        /// <summary>
        /// Fills the item from a hierarchy element: Name comes from MyName, and TreeId is Id
        /// formatted by TreeUtils.FormatUnit.
        /// </summary>
        internal HierarchyItemDT SetObjectInfo <T>(T a_item) where T : HierarchyElement<T> {
            Id = a_item.Id;
            DisplayName = a_item.DisplayName;
            Name = a_item.MyName;
            TreeId = TreeUtils.FormatUnit(Id);
            return this;
        }

        /// <summary>
        /// Overload for a whole hierarchy. DisplayName and Name both take the hierarchy's Name, and
        /// TreeId uses FormatHierarchy instead of FormatUnit.
        /// </summary>
        internal HierarchyItemDT SetObjectInfo <T>(Hierarchy<T> a_item) where T : HierarchyElement<T> {
            Id = a_item.Id;
            DisplayName = a_item.Name;
            Name = a_item.Name;
            TreeId = TreeUtils.FormatHierarchy(Id);
            return this;
        }
    }

    /// <summary>
    /// Setters are protected, so values are fixed by the constructor for outside callers. The
    /// a_masterUnitId argument is stored as MasterId.
    /// </summary>
    [DataContract]
    public class HierarchyRelationDT {
        [DataMember]
        public int Id { get; protected set; }

        [DataMember]
        public int HierarchyId { get; protected set; }

        [DataMember]
        public int SubhierarchyId { get; protected set; }

        [DataMember]
        public int MasterId { get; protected set; }

        public HierarchyRelationDT (int a_id, int a_hierarchyId, int a_subhierarchyId, int a_masterUnitId) {
            Id = a_id;
            HierarchyId = a_hierarchyId;
            SubhierarchyId = a_subhierarchyId;
            MasterId = a_masterUnitId;
        }
    }

    [DataContract]
    public class PersonDT {
        /// <summary>
        /// Workplaces holds the result of GetWorkplaces called with both arguments null. It is not
        /// a data member, so it is never serialized.
        /// </summary>
        public PersonDT (Person a_person) {
            Id = a_person.Id;
            Login = a_person.Login;
            LastName = a_person.LastName;
            FirstName = a_person.FirstName;
            PrimaryId = a_person.PrimaryId;
            Workplaces = a_person.GetWorkplaces(null, null);
            IsRemoved = a_person.IsRemoved;
            SynchronizationId = a_person.SynchronizationId;
        }

        [DataMember]
        public String Login { get; set; }

        [DataMember]
        public String FirstName { get; set; }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public String LastName { get; set; }

        [DataMember]
        public String PrimaryId { get; set; }

        [DataMember]
        public bool IsRemoved { get; set; }

        [DataMember]
        public String SynchronizationId { get; set; }

        public IEnumerable<UnitRelation> Workplaces { get; set; }

    }

    public class PersonWorkPlaceDT {
        public PersonWorkPlaceDT() {}
    }

    /// <summary>
    /// Path has a protected setter and is set only by the four-argument constructor. It is not
    /// serialized. Id is not set by either constructor.
    /// </summary>
    [DataContract]
    public class RelationDT <T> {
        public RelationDT (HierarchyDT a_hierarchy, T a_master, T a_slave, String a_path) {
            Hierarchy = a_hierarchy;
            Master = a_master;
            Slave = a_slave;
            Path = a_path;
        }

        public RelationDT () {}

        [DataMember]
        public HierarchyDT Hierarchy { get; set; }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public T Master { get; set; }

        [DataMember]
        public T Slave { get; set; }

        public String Path { get; protected set; }
    }

    [DataContract]
    public class UnitDT {
        /// <summary>
        /// UnitType and Address are converted only when present; otherwise they stay null.
        /// </summary>
        public UnitDT (Unit a_unit) {
            Id = a_unit.Id;
            Name = a_unit.Name;
            Description = a_unit.Description;
            PrimaryId = a_unit.PrimaryId;
            SecondaryId = a_unit.SecondaryId;
            Published = a_unit.Published;
            Active = a_unit.Active;
            UnitType = a_unit.UnitType != null ? new UnitTypeDT(a_unit.UnitType) : null;
            Address = a_unit.Address != null ? new AddressDT(a_unit.Address) : null;
            UniqueId = a_unit.UniqueId;
            MasterUnitAfterMerge = a_unit.MasterUnitAfterMerge;
        }

        /// <summary>
        /// The Vip variant copies fewer fields. Description, UniqueId and MasterUnitAfterMerge keep
        /// their defaults: null, Guid.Empty and 0.
        /// </summary>
        public UnitDT (Vip.DomainModel.ProfileToUnit.Unit a_unit) {
            Id = a_unit.Id;
            Name = a_unit.Name;
            PrimaryId = a_unit.PrimaryId;
            SecondaryId = a_unit.SecondaryId;
            Published = a_unit.Published;
            Active = a_unit.Active;
            UnitType = a_unit.UnitType != null ? new UnitTypeDT(a_unit.UnitType) : null;
            Address = a_unit.Address != null ? new AddressDT(a_unit.Address) : null;
        }
                
        public UnitDT() {
        }

        [DataMember(IsRequired = false)]
        public bool Active { get; set; }

        [DataMember(IsRequired = false)]
        public AddressDT Address { get; set; }

        [DataMember(IsRequired = false)]
        public string Description { get; set; }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public String PrimaryId { get; set; }

        [DataMember(IsRequired = false)]
        public bool Published { get; set; }

        [DataMember]
        public String SecondaryId { get; set; }

        [DataMember]
        public Guid UniqueId { get; set; }

        [DataMember(IsRequired = false)]
        public UnitTypeDT UnitType { get; set; }

        [DataMember(IsRequired = false)]
        public int MasterUnitAfterMerge { get; set; }
        
        /// <summary>
        /// Not a data member, and neither constructor assigns it.
        /// </summary>
        public String Path { get; set; }
    }

    /// <summary>
    /// Employees is not a data member, so it stays out of the serialized relation.
    /// </summary>
    [DataContract]
    public class UnitRelationDT : RelationDT <UnitDT> {
        /// <summary>
        /// Master may be null and then maps to null. Slave is converted unconditionally. The
        /// hierarchy comes from HierarchyDTFactory.Create.
        /// </summary>
        public UnitRelationDT (UnitRelation a_relation)
            : base(
                HierarchyDTFactory.Create(a_relation.Hierarchy),
                a_relation.Master != null ? new UnitDT(a_relation.Master) : null,
                new UnitDT(a_relation.Slave),
                a_relation.Path
            ) {
            Id = a_relation.Id;
            // ToList converts every employee once, at construction.
            Employees = a_relation.employees.Select(x => { return new PersonDT(x); }).ToList();
        }

        public UnitRelationDT() { }

        public IList <PersonDT> Employees { get; set; }
    }

    [DataContract]
    public class UnitTypeDT {
        public UnitTypeDT () {}

        public UnitTypeDT (UnitType a_type) {
            Name = a_type.Name;
            Id = a_type.Id;
            Description = a_type.Description;
            Symbol = a_type.Symbol;
            Published = a_type.Published;
        }

        /// <summary>
        /// The Vip variant leaves Description null and Published false.
        /// </summary>
        public UnitTypeDT(Vip.DomainModel.Hierarchy.UnitType a_type) {
            Name = a_type.Name;
            Id = a_type.Id;
            Symbol = a_type.Symbol;
        }

        [DataMember(IsRequired = false)]
        public String Description { get; set; }

        [DataMember(IsRequired = false)]
        public Guid Id { get; set; }

        [DataMember(IsRequired = false)]
        public String Name { get; set; }

        [DataMember(IsRequired = false)]
        public String Symbol { get; set; }

        [DataMember(IsRequired = false)]
        public bool Published { get; set; }

    }
}

/*
 * Turns a UnitHierarchy and its units into serializable transfer objects. A HierarchyDT creates
 * one item for each root in its own hierarchy. Each item records how many subordinates it has in
 * that hierarchy, and the longer item constructor adds the first superior and the direct
 * subordinates. Items below the first level are built with the short constructor, so the result is
 * at most one level deep around the requested unit.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using HierarchyTree.DomainModel;
using System;

namespace HierarchyTree.ServiceLayer.DataTransfer
{
    /// <summary>
    /// Data transfer object class for the UnitHierarchy
    /// </summary>
    [DataContract]
    public class HierarchyDT
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public Guid UniqueId { get; set; }

        [DataMember]
        public IList<HierarchyItemDT> Roots { get; set; }

        public HierarchyDT(UnitHierarchy a_hierarchy)
        {
            this.Id = a_hierarchy.Id;
            this.Name = a_hierarchy.Name;
            this.UniqueId = a_hierarchy.UniqueId;
            // `this` is passed while the constructor is still running, so Id must already be set;
            // roots from relations of other hierarchies are skipped.
            this.Roots = a_hierarchy.Roots.Where(x => x.Hierarchy.Id == a_hierarchy.Id).Select(x => new HierarchyItemDT(this, x.Slave)).ToList();
        }
    }

    /// <summary>
    /// Data transfer object class for the HierarchyItem of UnitHierarchy
    /// </summary>
    [DataContract]
    public class HierarchyItemDT
    {
        public HierarchyDT Hierarchy { get; protected set; }

        [DataMember]
        public int Id { get; protected set; }

        [DataMember]
        public string Name { get; protected set; }

        [DataMember]
        public IEnumerable<HierarchyItemDT> Subordinates { get; protected set; }

        [DataMember]
        public int SubordinatesCount { get; protected set; }

        [DataMember]
        public HierarchyItemDT Superior { get; protected set; }

        [DataMember]
        public string DisplayName { get; protected set; }

        [DataMember]
        public Guid UniqueId { get; protected set; }

        [DataMember]
        public string PrimaryId { get; protected set; }

        public HierarchyItemDT(HierarchyDT a_hierarchy, Unit a_unit)
        {
            this.Id = a_unit.Id;
            this.UniqueId = a_unit.UniqueId;
            this.Name = a_unit.Name;
            this.PrimaryId = a_unit.PrimaryId;
            // For example, PrimaryId "A12" and Name "Sales" give "(A12) Sales"; a null PrimaryId
            // gives "() Sales".
            this.DisplayName = "(" + a_unit.PrimaryId + ") " + a_unit.Name;
            // Only subordinate relations of this hierarchy are counted, so a unit used in several
            // hierarchies shows a different count in each one; this constructor leaves
            // Subordinates and Superior null.
            this.SubordinatesCount = a_unit.Subordinates.Where(x => x.Hierarchy.Id == a_hierarchy.Id).Count();
        }

        public HierarchyItemDT(HierarchyDT a_hierarchy, Unit a_unit, IEnumerable<Relation<Unit>> a_subordinates) : this(a_hierarchy, a_unit)
        {
            // Only the first superior relation in this hierarchy is used, and a relation with a
            // null Master leaves Superior null.
            Relation<Unit> superoirRel =  a_unit.Superiors.Where(x => x.Hierarchy.Id == a_hierarchy.Id).FirstOrDefault();
            if (superoirRel != null && superoirRel.Master != null)
            {
                this.Superior = new HierarchyItemDT(a_hierarchy, superoirRel.Master);
            }

            // Subordinates are filtered by hierarchy again and built with the short constructor,
            // so their own subordinates are counted but not loaded.
            this.Subordinates = a_subordinates.Where(x => x.Hierarchy.Id == a_hierarchy.Id).Select(x => new HierarchyItemDT(a_hierarchy, x.Slave)).ToList();
        }
    }
}

/*
 * Declares transfer types for a person hierarchy and its items: a hierarchy with an id, a display
 * name and a list of root items, and an item type built from its parent hierarchy DTO, a person
 * and that person's subordinate relations.
 */
using System.Collections.Generic;

using HierarchyTree.DomainModel;
using RentaRel.Framework.Data.Entities;

namespace HierarchyTree.ServiceLayer.DataTransfer
{
    /// <summary>
    /// Data transfer object class for the PersonHierarchy
    /// </summary>
    public class PersonHierarchyDT
    {
        public int Id { get; set; } 
        public string DisplayName { get; set; }
        public IList<PersonHierarchyItemDT> Roots;

        public PersonHierarchyDT(PersonHierarchy a_hierarchy)
        {
          
        }
    }

    /// <summary>
    /// Data transfer object class for the HierarchyItem of PersonHierarchy
    /// </summary>
    public class PersonHierarchyItemDT
    {
        public PersonHierarchyItemDT(PersonHierarchyDT a_hierarchy, Person a_person, IList<Relation<Person>> a_subordinates)
        {          
        }
    }
}

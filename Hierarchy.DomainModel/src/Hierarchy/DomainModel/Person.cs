/*
 * Concrete hierarchy element for a person, adding name, login and identifier fields plus
 * Workplaces, the person's links to units. Links to other people are built by
 * CreateNewSubordinateRelation as PersonRelation objects, with this person as Slave. AddWorkPlace
 * keeps at most one workplace per hierarchy and tells the replaced unit to drop this person.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hierarchy.DomainModel
{
    public class Person : HierarchyElement<Person>
    {

        public virtual String FirstName { get; protected set; }
        public virtual String LastName { get; protected set; }
        public virtual String PrimaryId { get; protected set; }
        public virtual String Login { get; protected set; }
        public virtual bool IsRemoved {get; protected set;}
        public virtual String SynchronizationId { get; protected set; }

        public virtual IList<UnitRelation> Workplaces { get; protected set; }

        #region ctor
        public Person()
        {
            Workplaces = new List<UnitRelation>();
        }
        /// <summary>
        /// Sets only LastName; the base constructor still runs first and creates the relation
        /// lists.
        /// </summary>
        public Person(String a_name)
        {
            LastName = a_name;
            Workplaces = new List<UnitRelation>();
        }
        #endregion

        protected override Relation<Person> CreateNewSubordinateRelation(Hierarchy<Person> a_hierarchy, Person a_superior)
        {
            return new PersonRelation(a_hierarchy, a_superior, this);
        }

        #region Implementation of IPerson

        public override string DisplayName
        {
            // For example, PrimaryId "17", FirstName "Ann" and LastName "Lee" give "(17) Ann Lee";
            // null parts format as empty text.
            get { return String.Format("({0}) {1} {2}", PrimaryId, FirstName, LastName); }
        }

        public override string MyName
        {
            get { return String.Format("{0} {1}", FirstName, LastName); }
        }
        #endregion




        /// <summary>
        /// a_slaveId filters only when a_hierarchyId is also given. The results are lazy Where
        /// queries over the live list, so later changes to Workplaces show up when the results are
        /// enumerated.
        /// </summary>
        public virtual IEnumerable<UnitRelation> GetWorkplaces(int? a_hierarchyId, int? a_slaveId = null)
        {
            if (a_hierarchyId != null)
            {
                if(a_slaveId != null)
                    return Workplaces.Where(x => x.Hierarchy.Id == a_hierarchyId && x.Slave.Id == a_slaveId);
                else
                    return Workplaces.Where(x => x.Hierarchy.Id == a_hierarchyId);
            }
            return Workplaces.AsEnumerable();
        }

        /// <summary>
        /// Workplaces are matched per hierarchy by Equals. A different unit in the same hierarchy
        /// replaces the old link after the old unit's RemoveEmployee is called. The same unit keeps
        /// the existing link and drops a_workplace.
        /// </summary>
        public virtual void AddWorkPlace(UnitRelation a_workplace)
        {
            var exisitngRelation = Workplaces.Where(x => x.Hierarchy.Equals(a_workplace.Hierarchy)).FirstOrDefault();
            if (exisitngRelation != null)
            {
                if (!exisitngRelation.Slave.Equals(a_workplace.Slave))
                {
                    exisitngRelation.Slave.RemoveEmployee(a_workplace.Hierarchy, this);
                    Workplaces.Remove(exisitngRelation);
                    Workplaces.Add(a_workplace);
                }
            }
            else
            {
                Workplaces.Add(a_workplace);
            }
        }

        public virtual void RemoveWorkPlace(UnitRelation a_workplace)
        {
            Workplaces.Remove(a_workplace);
        }


        /// <summary>
        /// a_name is stored as Login, and a_surname as LastName.
        /// </summary>
        public virtual void UpdateUserInfo(string a_name, string a_firstName, string a_surname, string a_primaryId)
        {
            Login = a_name;
            FirstName = a_firstName;
            LastName = a_surname;
            PrimaryId = a_primaryId;
        }

        
    }
}

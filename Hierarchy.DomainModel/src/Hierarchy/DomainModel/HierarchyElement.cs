/*
 * Base for any element placed in one or more hierarchies, where T is the concrete subclass itself.
 * Each element keeps Superiors, the relations naming its master per hierarchy, where a null Master
 * marks it as a root. It also keeps Subordinates, the relations where it is the master, and
 * Subhierarchies, whole hierarchies hung beneath it. SetSuperior, MakeRoot and Detach edit this
 * element's Superiors together with the other side: either the master's Subordinates or the
 * hierarchy's Roots. Subclasses build the concrete relation through CreateNewSubordinateRelation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using History;

namespace Hierarchy.DomainModel
{
    public abstract class HierarchyElement<T> : BaseDomainObject, 
                                                AuditListener.IAuditEntity,
                                                IHistoryEntity
        where T : HierarchyElement<T>
    {

        #region mandatory properties

        public abstract String DisplayName { get; }

        public abstract String MyName { get; }

        public virtual Int32 Creator { get; set; }

        public virtual DateTime? Created { get; set; }

        public virtual Int32 Modifier { get; set; }

        public virtual DateTime? Modified { get; set; }

        public virtual IList<Relation<T>> Subordinates { get; protected set; }

        public virtual IList<Relation<T>> Superiors { get; protected set; }

        public virtual IList<HierarchyRelation<T>> Subhierarchies { get; protected set; }
        #endregion

        #region Ctor

        // NHibernate ctor
        protected HierarchyElement()
        {
            // All three lists start empty, so lookups and adds never meet a null collection.
            Subordinates = new List<Relation<T>>();
            Superiors = new List<Relation<T>>();
            Subhierarchies = new List<HierarchyRelation<T>>();
        }

        #endregion



        #region Implementation of IHierarchyElement

        /// <summary>
        /// Returns true when the master changed and false when a_superior already is the master.
        /// Only the first relation whose Hierarchy Equals a_hierarchy is considered.
        /// </summary>
        public virtual bool SetSuperior(Hierarchy<T> a_hierarchy, T a_superior)
        {
            if (a_hierarchy == null)
                throw new ArgumentNullException("a_hierarchy",
                                                 "Obiekt hierarchii nie może być null-em.");

            if (a_superior == null)
                throw new ArgumentNullException("a_superior",
                                                 "Nowy obiekt nadrzędny nie może być null-em. Aby odpiąć obiekt " +
                                                 "od obiektu nadrzędnego użyj metody Detach.");
            var superior =
                Superiors.Where(x => x.Hierarchy.Equals(a_hierarchy)).FirstOrDefault();

            if (superior != null)
            {
                // A null Master means the element was a root of a_hierarchy, so the relation
                // leaves Roots before taking its new master.
                if (superior.Master == null)
                {
                    a_hierarchy.RemoveRoot(superior);
                    superior.Master = a_superior;
                    return true;
                }

                if (!superior.Master.Equals(a_superior))
                {
                    superior.Master = a_superior;
                    return true;
                }
            }
            else
            {
                // There is no link in this hierarchy yet, so the new relation goes into both this
                // element's Superiors and the master's Subordinates.
                var newRelation = CreateNewSubordinateRelation(a_hierarchy, a_superior);
                Superiors.Add(newRelation);
                a_superior.AddSubRelation(newRelation);
                return true;
            }
            return false;
        }

        protected abstract Relation<T> CreateNewSubordinateRelation(Hierarchy<T> a_hierarchy, T a_superior);

        /// <summary>
        /// Makes the element a root of a_hierarchy. An existing link loses its master and joins
        /// Roots, and an existing root is left as is. With no link at all, a relation with a null
        /// master is created and added to both Superiors and Roots.
        /// </summary>
        public virtual void MakeRoot(Hierarchy<T> a_hierarchy)
        {
            if (a_hierarchy == null)
                throw new ArgumentNullException("a_hierarchy",
                                                 "Obiekt hierarchii nie może być null-em.");

            var superior =
                Superiors.Where(x => x.Hierarchy.Equals(a_hierarchy)).FirstOrDefault();

            if (superior != null)
            {
                if (superior.Master != null)
                {
                    superior.Master = null;
                    a_hierarchy.AddRoot(superior);
                }
            }
            else
            {
                var relation = CreateNewSubordinateRelation(a_hierarchy, null);
                Superiors.Add(relation);
                a_hierarchy.AddRoot(relation);
            }
        }

        /// <summary>
        /// Unlike SetSuperior and MakeRoot, this matches by hierarchy Id. The link is removed here
        /// and then from Roots or from the master's Subordinates, depending on whether it had a
        /// master. Returns false when no link exists.
        /// </summary>
        public virtual bool Detach(Hierarchy<T> a_hierarchy)
        {
            var superior =
                Superiors.Where(x => x.Hierarchy.Id == a_hierarchy.Id).FirstOrDefault();

            if (superior != null)
            {
                Superiors.Remove(superior);
                if (superior.Master == null)
                {
                    a_hierarchy.RemoveRoot(superior);
                }
                else
                {
                    superior.Master.RemoveSubordinate(a_hierarchy, this);
                }
                return true;
            }
            return false;
        }

        #endregion



        protected virtual void AddSubRelation(Relation<T> newRelation)
        {
            Subordinates.Add(newRelation);
        }

        /// <summary>
        /// Matches on both hierarchy Id and slave Id, so the same subordinate in another hierarchy
        /// is kept. Only the first match is removed, and a missing one is ignored.
        /// </summary>
        protected virtual void RemoveSubordinate(Hierarchy<T> a_hierarchy, HierarchyElement<T> a_subordinate)
        {
            var subRelation =
                Subordinates.Where(x => x.Hierarchy.Id == a_hierarchy.Id && x.Slave.Id == a_subordinate.Id).FirstOrDefault();

            if (subRelation != null)
            {
                Subordinates.Remove(subRelation);
            }
        }

        public virtual void AddSubhierarchy(HierarchyRelation<T> a_relation)
        {
            Subhierarchies.Add(a_relation);
        }

        /// <summary>
        /// a_subordinate is the hung hierarchy, compared by Id with each relation's Slave. Nothing
        /// happens when no relation matches.
        /// </summary>
        public virtual void RemoveSubhierarchy(Hierarchy<T> a_hierarchy, Hierarchy<T> a_subordinate)
        {
            var subRelation =
                Subhierarchies.Where(x => x.Hierarchy.Id == a_hierarchy.Id && x.Slave.Id == a_subordinate.Id).FirstOrDefault();

            if (subRelation != null)
            {
                Subhierarchies.Remove(subRelation);
            }
        }
    }
}

/*
 * Generic named hierarchy of elements of type T, with activation and publish flags and audit
 * stamps. Roots collects the element relations that have no master in this hierarchy, and
 * HierarchyElement keeps it in step through AddRoot and RemoveRoot. Superiors holds the relations
 * that hang this whole hierarchy beneath an element of another hierarchy. SetSuperior and Detach
 * update both that list and the element's Subhierarchies, so the two sides match. Subclasses
 * choose the concrete relation type through CreateHierarchyRelation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hierarchy.DomainModel.IRepositories;

namespace Hierarchy.DomainModel
{
    public abstract class Hierarchy<T> : BaseDomainObject, IValidatable, AuditListener.IAuditEntity
        where T : HierarchyElement<T>
    {
        #region ctor

        /// <summary>
        /// Each constructor chains back here, so Roots and Superiors are never null after
        /// construction.
        /// </summary>
        public Hierarchy()
        {
            Roots = new List<Relation<T>>();
            Superiors = new List<HierarchyRelation<T>>();
        }

        public Hierarchy(String a_name)
            : this()
        {
            Name = a_name;
        }

        protected Hierarchy(int a_id, String a_name)
            : this(a_name)
        {
            Id = a_id;
        }

        #endregion

        #region mandatory property

        public virtual Boolean Activated { get; protected set; }

        public virtual String Name { get; protected set; }

        public virtual Boolean Published { get; protected set; }

        public virtual IList<Relation<T>> Roots { get; protected set; }

        public virtual IList<HierarchyRelation<T>> Superiors { get; protected set; }
        #endregion

        public virtual Int32 Creator { get; set; }

        public virtual DateTime? Created { get; set; }

        public virtual Int32 Modifier { get; set; }

        public virtual DateTime? Modified { get; set; }

        #region Implementation of IHierarchyConstruction

        public virtual void Activate()
        {
            Activated = true;
        }

        public virtual void Deactivate()
        {
            Activated = false;
        }

        /// <summary>
        /// Looks up the link by hierarchy Id and removes it on both sides, here and in the master's
        /// Subhierarchies. Returns false when this hierarchy is not under a_hierarchy. A null
        /// a_hierarchy is only dereferenced while Superiors is non-empty.
        /// </summary>
        public virtual bool Detach(Hierarchy<T> a_hierarchy)
        {
            var superior =
                Superiors.Where(x => x.Hierarchy.Id == a_hierarchy.Id).FirstOrDefault();

            if (superior != null)
            {
                Superiors.Remove(superior);
                superior.Master.RemoveSubhierarchy(a_hierarchy, this);
                return true;
            }
            return false;
        }

        public virtual void Publish()
        {
            Published = true;
        }

        public virtual void Rename(String a_name)
        {
            Name = a_name;
        }

        /// <summary>
        /// Keeps at most one superior per parent hierarchy, found by Id. An existing link only has
        /// its Master replaced when it differs. Otherwise a new relation from
        /// CreateHierarchyRelation is stored here and registered with the new master through
        /// AddSubhierarchy.
        /// </summary>
        public virtual void SetSuperior(Hierarchy<T> a_hierarchy, T a_superior)
        {
            if (a_hierarchy == null)
                throw new ArgumentNullException("a_hierarchy",
                                                 "Obiekt hierarchii nie może być null-em.");

            if (a_superior == null)
                throw new ArgumentNullException("a_superior",
                                                 "Obiekt nadrzędny nie może być null-em.");

            var superior =
                Superiors.Where(x => x.Hierarchy.Id == a_hierarchy.Id).FirstOrDefault();

            if (superior != null)
            {
                if (!superior.Master.Equals(a_superior))
                {
                    superior.Master = a_superior;
                }
            }
            else
            {
                var hierarchyRelation = CreateHierarchyRelation(a_hierarchy, a_superior);
                Superiors.Add(hierarchyRelation);
                a_superior.AddSubhierarchy(hierarchyRelation);
            }
        }
        #endregion
        protected abstract HierarchyRelation<T> CreateHierarchyRelation(Hierarchy<T> a_hierarchy, T a_superior);

        /// <summary>
        /// Skips a relation whose Id is already in Roots. SingleOrDefault throws
        /// InvalidOperationException if Roots already holds two relations with that Id.
        /// </summary>
        protected internal virtual void AddRoot(Relation<T> a_newRoot)
        {
            if (Roots.Where(x => x.Id == a_newRoot.Id).SingleOrDefault() == null)
                Roots.Add(a_newRoot);
        }

        protected internal virtual void RemoveRoot(Relation<T> a_rootToRemove)
        {
            Roots.Remove(a_rootToRemove);
        }

        #region Implementation of IValidateble

        /// <summary>
        /// Returns false when Name is null or empty and true otherwise; no exception is raised
        /// here.
        /// </summary>
        public virtual bool Validate(bool a_throwOnError)
        {
            bool valid = true;
            if (String.IsNullOrEmpty(Name))
            {
                valid = false;
            }

            return valid;
        }
        #endregion

        /// <summary>
        /// Overwrites identity and state from imported values; a null published or activated flag
        /// becomes false.
        /// </summary>
        public virtual void UpdateImportedData(int a_id, String a_name, bool? a_published, bool? a_activated)
        {
            Id = a_id;
            Name = a_name;
            Published = a_published ?? false;
            Activated = a_activated ?? false;
        }
    }
}

using System;

namespace Hierarchy.DomainModel
{
	using AuditListener;



	/// <summary>
	/// Class establishes a Hierarchy with all it's needed attributes.
	/// </summary>
	public class UnitHierarchy : Hierarchy<Unit>, IAuditEntity
	{
		#region IAuditEntity

		/// <summary>
		/// Each constructor sets UniqueId once; NHibernate loading uses the parameterless one,
		/// whose new Guid is then overwritten by the stored value.
		/// </summary>
		public virtual Guid UniqueId { get; protected set; }
		public virtual int Creator { get; set; }
		public virtual DateTime? Created { get; set; }
		public virtual int Modifier { get; set; }
		public virtual DateTime? Modified { get; set; }

		#endregion IAuditEntity

		/// <summary>
		/// Activates the class instance.
		/// </summary>
		public override void Activate()
		{
			// Activate, Deactivate and Publish are idempotent; calling them twice leaves the state
			// unchanged.
			if (!Activated)
			{
				Activated = true;
			}
		}

		/// <summary>
		/// Deactivates the class instance.
		/// </summary>
		public override void Deactivate()
		{
			if (Activated)
			{
				Activated = false;
			}
		}


		/// <summary>
		/// Calls for the specific HierarchyTree to Publish.
		/// </summary>
		public override void Publish()
		{
			if (!Published)
			{
				Published = true;
			}
		}

		/// <summary>
		/// Calls for renaming a specific HierarchyTree.
		/// </summary>
		/// <param name="a_name"></param>
		public override void Rename(string a_name)
		{
			base.Rename(a_name);
		}

		/// <summary>
		/// Sets a specific hierarchy for a specifc unit.
		/// </summary>
		/// <param name="a_hierarchy"></param>
		/// <param name="a_superior"></param>
		public override void SetSuperior(Hierarchy<Unit> a_hierarchy, Unit a_superior)
		{
			base.SetSuperior(a_hierarchy, a_superior);
		}


		/// <summary>
		/// Detaches the Hierarchy from the Root node.
		/// </summary>
		/// <param name="a_hierarchy"></param>
		/// <returns>true if successful. false if action failed.</returns>
		public override bool Detach(Hierarchy<Unit> a_hierarchy)
		{
			// Returns exactly the base detach result.
			if (base.Detach(a_hierarchy))
			{
				return true;
			}
			return false;
		}
		protected override HierarchyRelation<Unit> CreateHierarchyRelation(Hierarchy<Unit> a_hierarchy, Unit a_superior)
		{
			// The relation links the superior as master to this hierarchy, not to a unit.
			return new HierarchyUnitRelation(a_hierarchy, a_superior, this);
		}

		public UnitHierarchy() {
			this.UniqueId = Guid.NewGuid();
		}
		public UnitHierarchy(string a_name) : base(a_name) {
			this.UniqueId = Guid.NewGuid();
		}
		/// <summary>
		/// Keeps a given identity instead of generating one, so an imported hierarchy retains its
		/// key.
		/// </summary>
		public UnitHierarchy(string a_name, Guid a_uniqueId) : base(a_name) {
			this.UniqueId = a_uniqueId;
		}
	}
}

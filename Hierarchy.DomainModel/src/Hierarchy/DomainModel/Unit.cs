using System;

namespace Hierarchy.DomainModel
{
	using System.Linq;

	using AuditListener;
	using Events.UnitEvents;
	using History;
	using IRepositories;

	/// <summary>
	/// Class declaration
	/// </summary>
	public class Unit : HierarchyElement<Unit>, IValidatable, IAuditEntity, IHistoryEntity
	{
		/// <summary>
		/// Call for activating a Unit
		/// </summary>
		public virtual bool Active { get; protected set; }

		/// <summary>
		/// Unit adress
		/// </summary>
		public virtual Address Address { get; protected set; }

		/// <summary>
		/// Unit description
		/// </summary>
		public virtual string Description { get; protected set; }

		/// <summary>
		/// Gets the display name of the class instance.
		/// </summary>
		public override string DisplayName
		{
			// Shows the primary id in brackets before the name, e.g. PrimaryId "U12" and Name
			// "Sales" give "(U12) Sales"; a null part becomes an empty string.
			get { return "(" + PrimaryId + ") " + Name; }
		}

		/// <summary>
		/// Gets my readable name.
		/// </summary>
		public override string MyName { get { return Name; } }

		/// <summary>
		/// Unit name
		/// </summary>
		public virtual string Name { get; protected set; }

		/// <summary>
		/// Primary identity
		/// </summary>
		public virtual string PrimaryId { get; protected set; }

		/// <summary>
		/// Call to publish
		/// </summary>
		public virtual bool Published { get; protected set; }

		/// <summary>
		/// Unit secondary identity
		/// </summary>
		public virtual string SecondaryId { get; protected set; }

		/// <summary>
		/// Unit identifying
		/// </summary>
		public virtual Guid UniqueId { get; protected set; }


		/// <summary>
		/// Unit type of the current unit
		/// </summary>
		public virtual UnitType UnitType { get; protected set; }

		/// <summary>
		/// Master Unit after merge
		/// </summary>
		public virtual int MasterUnitAfterMerge { get; protected set; }

		#region IAuditEntity

		/// <summary>
		/// Audit fields are public settable so the audit listener can stamp creator and
		/// modification data from outside the entity.
		/// </summary>
		public virtual int Creator { get; set; }
		public virtual DateTime? Created { get; set; }
		public virtual int Modifier { get; set; }
		public virtual DateTime? Modified { get; set; }

		#endregion IAuditEntity

		/// <summary>
		/// Initializes a new instance of the <see cref="Unit"/> class.
		/// </summary>
		public Unit()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Unit"/> class.
		/// </summary>
		/// <param name="a_uniqueId">The unique id.</param>
		/// <param name="a_name">Name of unit.</param>
		/// <param name="a_description">The description.</param>
		/// <param name="a_ident">The primary ident.</param>
		/// <param name="a_identSecond">The secondary ident.</param>
		/// <param name="a_type">Type of Unit</param>
		/// <param name="a_city">The city.</param>
		/// <param name="a_street">The street.</param>
		/// <param name="a_streetNo">The street no.</param>
		/// <param name="a_zipCode">The zip code.</param>
		public Unit(Guid a_uniqueId, string a_name, string a_description, string a_ident, string a_identSecond, UnitType a_type, string a_city, string a_street, string a_streetNo, string a_zipCode)
		{
			// UniqueId is set only here and in UpdateImportedConstData; Update never changes it.
			UniqueId = a_uniqueId;

			// The constructor does not validate; an instance may be built with an empty name, id,
			// type or city.
			SetUnitProperties(a_name, a_description, a_ident, a_identSecond, a_type, a_city, a_street, a_streetNo, a_zipCode);
		}

		#region Hierqrchy<Unit> override methods

		/// <summary>
		/// Creates new relation object with master object set to passed superior on the passed hierarchy and slave object set to current entity.
		/// </summary>
		/// <param name="a_hierarchy">The hierarchy.</param>
		/// <param name="a_superior">The superior.</param>
		/// <returns>Relation.</returns>
		protected override Relation<Unit> CreateNewSubordinateRelation(Hierarchy<Unit> a_hierarchy, Unit a_superior)
		{
			// The relation is built with the passed superior as master and this unit as slave, so
			// it lands in the unit's own superior side.
			return new UnitRelation(a_hierarchy, a_superior, this);
		}

		/// <summary>
		/// Detaches the unit in given hierarchy.
		/// </summary>
		/// <param name="a_hierarchy">The hierarchy.</param>
		public override bool Detach(Hierarchy<Unit> a_hierarchy)
		{
			// Returns exactly what the base detach returns.
			if (base.Detach(a_hierarchy))
			{
				return true;
			}
			return false;
		}


		/// <summary>
		/// Makes the current unit a root in the given a_hierarchy by removing existing superior relation.
		/// </summary>
		/// <param name="a_hierarchy">The a_hierarchy.</param>
		public override void MakeRoot(Hierarchy<Unit> a_hierarchy)
		{
			base.MakeRoot(a_hierarchy);
		}

		/// <summary>
		/// Sets the passed superior as a superior of the current child entity.
		/// </summary>
		/// <param name="a_hierarchy">The hierarchy.</param>
		/// <param name="a_superior">The superior.</param>
		/// <returns>True if method completes in a proper way, otherwise false.</returns>
		public override bool SetSuperior(Hierarchy<Unit> a_hierarchy, Unit a_superior)
		{
			if (base.SetSuperior(a_hierarchy, a_superior))
			{
				return true;
			}
			return false;
		}

		#endregion Hierqrchy<Unit> override methods

		/// <summary>
		/// Activates the class instance.
		/// </summary>
		public virtual void Activate()
		{
			if (!Active)
			{
				Active = true;
			}
		}

		/// <summary>
		/// Adds the employee to the <see cref="UnitRelation"></see> list.
		/// </summary>
		/// <param name="a_hierarchy">The a_hierarchy.</param>
		/// <param name="a_newEmployee">A_new employee.</param>
		public virtual void AddEmployee(Hierarchy<Unit> a_hierarchy, Person a_newEmployee)
		{
			// Throws NotSupportedException when the unit has no superior relation in this
			// hierarchy, so a root unit cannot take employees this way.
			var superiorRelation = GetSuperiorRelation(a_hierarchy);
			// The relation and the person are both updated so each side of the link sees the
			// other.
			superiorRelation.AddEmployee(a_newEmployee);
			a_newEmployee.AddWorkPlace(superiorRelation);
		}


		/// <summary>
		/// Deactivates the class instance.
		/// </summary>
		public virtual void Deactivate()
		{
			if (Active)
			{
				Active = false;
			}
		}

		/// <summary>
		/// Calls for unpublishing object
		/// </summary>
		public virtual void UnPublish()
		{
			if (Published)
			{
				Published = false;
			}
		}

		/// <summary>
		/// Calls for publishing object
		/// </summary>
		public virtual void Publish()
		{
			if (!Published)
			{
				Published = true;
			}
		}

		/// <summary>
		/// Removes the employee from <see cref="UnitRelation"></see> list.
		/// </summary>
		/// <param name="a_hierarchy">The a_hierarchy.</param>
		/// <param name="a_newEmployee">A_new employee.</param>
		public virtual void RemoveEmployee(Hierarchy<Unit> a_hierarchy, Person a_newEmployee)
		{
			// Same lookup as AddEmployee; a unit with no superior relation in the hierarchy throws
			// before anything is removed.
			var superiorRelation = GetSuperiorRelation(a_hierarchy);
			superiorRelation.RemoveEmployee(a_newEmployee);
			a_newEmployee.RemoveWorkPlace(superiorRelation);
		}

		/// <summary>
		/// Updates a instance of <see cref="Unit"></see> class.
		/// </summary>
		/// <param name="a_name">The a_name.</param>
		/// <param name="a_description">The a_description.</param>
		/// <param name="a_ident">The a_ident.</param>
		/// <param name="a_identSecond">The secondary identifier.</param>
		/// <param name="a_type">The a_type.</param>
		/// <param name="a_city">The a_city.</param>
		/// <param name="a_street">The a_street.</param>
		/// <param name="a_streetNo">The a_street no.</param>
		/// <param name="a_zipCode">The a_zip code.</param>
		public virtual bool Update(string a_name, string a_description, string a_ident,
							string a_identSecond, UnitType a_type,
							string a_city, string a_street, string a_streetNo, string a_zipCode)
		{
			// On failure nothing is changed and false is returned; the description, secondary id,
			// street, number and zip code are not checked and may be empty.
			if (!this.Validate(a_name, a_ident, a_type, a_city))
			{
				return false;
			}
			// Replaces every field, including a fresh Address object, so passing null for an
			// optional field clears it.
			SetUnitProperties(a_name, a_description, a_ident, a_identSecond, a_type, a_city, a_street, a_streetNo, a_zipCode);
			return true;
		}

		/// <summary>
		/// Updates the master unit merge id in the class instance.
		/// </summary>
		/// <param name="a_merge_to_id"></param>
		public virtual bool Update(int a_merge_to_id)
		{
			// Records the id of the unit this one was merged into; the value is not checked and
			// the result is always true.
			SetUnitProperties(a_merge_to_id);
			return true;
		}

		/// <summary>
		/// Validates the object.
		/// </summary>
		/// <param name="a_throwOnError">Throws Exception if Invalid.</param>
		/// <returns>True if Valid, False if not valid</returns>
		public virtual bool Validate(bool a_throwOnError)
		{
			// The throw flag is ignored; this overload only returns the result. Address must be
			// set, or reading City throws.
			return Validate(this.Name, this.PrimaryId, this.UnitType, this.Address.City);
		}

		/// <summary>
		/// Get the unit relation in the given hierarchy.
		/// </summary>
		/// <param name="a_hierarchy">The a_hierarchy.</param>
		/// <returns>The unit relation in the given hierarchy.</returns>
		private UnitRelation GetSuperiorRelation(Hierarchy<Unit> a_hierarchy)
		{
			// Takes the first relation whose hierarchy equals the argument; if several exist, the
			// later ones are ignored.
			var superiorRelation = (UnitRelation) Superiors.Where(x => x.Hierarchy.Equals(a_hierarchy)).FirstOrDefault();
			if (superiorRelation == null)
			{
				throw new System.NotSupportedException();
			}
			return superiorRelation;
		}

		/// <summary>
		/// Sets the unit properties.
		/// </summary>
		/// <param name="a_name">The a_name.</param>
		/// <param name="a_description">The a_description.</param>
		/// <param name="a_ident">The a_ident.</param>
		/// <param name="a_type">The a_type.</param>
		/// <param name="a_city">The a_city.</param>
		/// <param name="a_identSecond">The secondary ident.</param>
		/// <param name="a_street">The a_street.</param>
		/// <param name="a_streetNo">The a_street no.</param>
		/// <param name="a_zipCode">The a_zip code.</param>
		private void SetUnitProperties(string a_name, string a_description,
										 string a_ident, string a_identSecond,
										 UnitType a_type, string a_city, string a_street, string a_streetNo, string a_zipCode)
		{

			Name = a_name;
			Description = a_description;
			PrimaryId = a_ident;
			SecondaryId = a_identSecond;
			UnitType = a_type;
			Address = new Address(a_city, a_street, a_streetNo, a_zipCode);

		}

		/// <summary>
		/// Sets the unit a_merge_to_id.
		/// </summary>
		/// <param name="a_merge_to">The a_merge_to.</param>
		private void SetUnitProperties(int a_merge_to)
		{
			MasterUnitAfterMerge = a_merge_to;
		}

		/// <summary>
		/// Validates the specified a_name.
		/// </summary>
		/// <param name="a_name">The a_name.</param>
		/// <param name="a_primaryId">The a_ident.</param>
		/// <param name="a_type">The a_type.</param>
		/// <param name="a_city">The a_city.</param>
		/// <returns>True if Valid, False if not valid</returns>
		private bool Validate(string a_name, string a_primaryId, UnitType a_type, string a_city)
		{
			// Name, primary id and city must be non-null and non-empty; whitespace-only strings
			// still pass.
			if (string.IsNullOrEmpty(a_name))
			{
				return false;
			}
			if (string.IsNullOrEmpty(a_primaryId))
			{
				return false;
			}
			if (a_type == null)
			{
				return false;
			}
			if (string.IsNullOrEmpty(a_city))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Overwrites the identity and state fields directly, bypassing Activate, Publish and
		/// validation, so imported records keep their stored values.
		/// </summary>
		public virtual void UpdateImportedConstData(int a_id, Guid a_uniqueId, bool a_active, bool a_published, int a_masterUnitAfterMerge) {
			Id = a_id;
			UniqueId = a_uniqueId;
			Active = a_active;
			Published = a_published;
			MasterUnitAfterMerge = a_masterUnitAfterMerge;
		}
	}
}

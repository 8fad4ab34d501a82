namespace Hierarchy.DomainModel
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Class declaration
	/// </summary>
	public class UnitRelation : Relation<Unit>, AuditListener.IAuditEntity
	{
		/// <summary>
		/// Gets or sets the employees.
		/// </summary>
		/// <value>The employees.</value>
		public virtual IList<Person> employees { get; protected set; }

		public virtual int Creator { get; set; }
		public virtual DateTime? Created { get; set; }
		public virtual int Modifier { get; set; }
		public virtual DateTime? Modified { get; set; }
		

		/// <summary>
		/// Used by NHibernate; employees stays null until the mapper fills it.
		/// </summary>
		protected UnitRelation() { }

		public UnitRelation(Hierarchy<Unit> a_hierarchy, Unit a_master, Unit a_slave) : base(a_hierarchy, a_master, a_slave)
		{
			employees = new List<Person>();

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UnitRelation"/> class.
		/// </summary>
		/// <param name="a_template">The a_template.</param>
		/// <param name="a_Unit">The a_Unit.</param>
		/// <param name="a_bIsMaster">if set to <c>true</c> [a_b is master].</param>
		public UnitRelation(UnitRelation a_template, Unit a_Unit, bool a_bIsMaster)
		{
			// Copies audit fields so the relation keeps the template's history when one end is
			// replaced.
			Created = a_template.Created;
			Creator = a_template.Creator;
			Modified = a_template.Modified;
			Modifier = a_template.Modifier;
			// Shares the same employee list instance with the template, so changes through either
			// relation show in both.
			employees = a_template.employees;
			Hierarchy = a_template.Hierarchy;

			// Flag true replaces the master and keeps the template's slave; false replaces the
			// slave and keeps the master.
			if (a_bIsMaster)
			{
				Master = a_Unit;
				Slave = a_template.Slave;
			}
			if (!a_bIsMaster)
			{
				Slave = a_Unit;
				Master = a_template.Master;
			}
		}
		/// <summary>
		/// Adds the employee.
		/// </summary>
		/// <param name="a_person">The a_person.</param>
		protected internal virtual void AddEmployee(Person a_person)
		{
			// Duplicates are not rejected; adding the same person twice stores two entries.
			employees.Add(a_person);
		}

		/// <summary>
		/// Removes the employee from employees list.
		/// </summary>
		/// <param name="a_person">The a_person.</param>
		protected internal virtual void RemoveEmployee(Person a_person)
		{
			// Removes only the first matching entry; a missing person is ignored.
			employees.Remove(a_person);
		}

		public virtual bool Update(Unit a_unit, bool a_bIsMaster)
		{
			SetUnitProperties(a_unit, a_bIsMaster);
			return true;
		}

		protected virtual void SetUnitProperties(Unit a_unit, bool a_bIsMaster)
		{
			// True swaps in a new master, false a new slave; the other end is kept.
			if (a_bIsMaster) {
				Master = a_unit;
			} else {
				Slave = a_unit;
			}
		}
	}
}

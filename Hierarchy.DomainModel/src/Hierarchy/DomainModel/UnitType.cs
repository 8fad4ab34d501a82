using System;

namespace Hierarchy.DomainModel
{
	using AuditListener;
	using IRepositories;

	/// <summary>
	/// Class declaration
	/// </summary>
	public class UnitType : IValidatable, IAuditEntity
	{
		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public virtual string Description { get; protected set; }

		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		/// <value>The id.</value>
		public virtual Guid Id { get; protected set; }
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public virtual string Name { get; protected set; }
		/// <summary>
		/// Gets or sets the symbol.
		/// </summary>
		/// <value>The symbol.</value>
		public virtual string Symbol { get; protected set; }

		/// <summary>
		/// Call for publishing
		/// </summary>
		public virtual bool Published { get; protected set; }
		#region IAuditEntity

		public virtual int Creator { get; set; }
		public virtual DateTime? Created { get; set; }
		public virtual int Modifier { get; set; }
		public virtual DateTime? Modified { get; set; }

		#endregion IAuditEntity

		/// <summary>
		/// Used by NHibernate; all fields stay at their defaults.
		/// </summary>
		public UnitType() { }

		public UnitType(Guid a_id, string a_name, string a_description, string a_symbol)
		{
			Id = a_id;
			Name = a_name;
			Description = a_description;
			Symbol = a_symbol;
		}

		/// <summary>
		/// Updates a instance of <see cref="UnitType"></see> class.
		/// </summary>
		/// <param name="a_name">The a_name.</param>
		/// <param name="a_description">The a_description.</param>
		/// <param name="a_symbol">The a_symbol.</param>
		public virtual bool Update(string a_name, string a_description, string a_symbol)
		{
			// Name and symbol must be non-null and non-empty; the description may be empty. On
			// failure nothing changes.
			if (!this.Validate(false, a_name, a_description, a_symbol))
			{
				return false;
			}
			Name = a_name;
			Description = a_description;
			Symbol = a_symbol;
			return true;
		}

		#region IValidatable Members

		/// <summary>
		/// There is no unpublish here, so once published a type stays published through this class.
		/// </summary>
		public virtual void Publish()
		{
			if (!Published)
			{
				Published = true;
			}
		}

		/// <summary>
		/// The throw flag and the description are accepted but not used; the result depends only on
		/// name and symbol.
		/// </summary>
		private bool Validate(bool a_throwOnError, string a_name, string a_description, string a_symbol)
		{
			var isEverythingOk = true;
			if (string.IsNullOrEmpty(a_name))
			{
				isEverythingOk = false;
			}
			if (string.IsNullOrEmpty(a_symbol))
			{
				isEverythingOk = false;
			}
			return isEverythingOk;
		}

		/// <summary>
		/// Validates the object.
		/// </summary>
		/// <param name="a_throwOnError">Throws Exception if Invalid.</param>
		/// <returns>True if Valid, False if not valid</returns>
		public virtual bool Validate(bool a_throwOnError)
		{
			return Validate(a_throwOnError, this.Name, this.Description, this.Symbol);
		}

		/// <summary>
		/// Sets identity and publish state directly for imported records, bypassing Publish.
		/// </summary>
		public virtual void UpdateImportedConstData(Guid a_id, bool a_published) {
			Id = a_id;
			Published = a_published;
		}
		#endregion
	}
}

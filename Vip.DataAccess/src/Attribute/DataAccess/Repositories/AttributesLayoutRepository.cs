/*
 * Fetches the layout for one object type with an HQL query on the current session, matching it
 * through the layout's AttribObjectType association.
 */
namespace Attribute.DataAccess.Repositories
{
	#region References

	using System;
    using RentaRel.Framework.Data.Entities.NHibernate5;
    using RentaRel.Framework.Data;
    using Attribute.DomainModel.IRepositories;
    using Attribute.DomainModel;

	#endregion

	/// <summary>
	/// Implementation of IAttributesLayoutRepository
	/// </summary>
	public class AttributesLayoutRepository : IAttributesLayoutRepository
	{
		#region Methods

		///<inheritdoc/>
		public AttributesLayout GetAttributesLayout(Guid a_objectType)
		{
			// Returns null when no layout matches; NHibernate throws when more than one matches.
			return DataContext.Current().Session().CreateQuery("select a from AttributesLayout a where a.AttribObjectType.ObjectType = :oid")
																	.SetParameter("oid", a_objectType)
																	.UniqueResult<AttributesLayout>();
		}

		#endregion
	}
}

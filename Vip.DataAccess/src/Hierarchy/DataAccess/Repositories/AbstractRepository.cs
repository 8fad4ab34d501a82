using Hierarchy.DomainModel.IRepositories;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;

namespace Hierarchy.DataAccess.Repositories
{
	/// <summary>
	/// Base of the hierarchy repositories: stores new objects through the current data context.
	/// </summary>
	public abstract class AbstractRepository<T> : IRepository<T> where T : IValidatable
	{
		/// <summary>
		/// Inserts the new object; the caller has validated it.
		/// </summary>
		public virtual void Store(T a_newObject)
		{
			DataContext.Current().Insert(a_newObject);
		}
	}
}

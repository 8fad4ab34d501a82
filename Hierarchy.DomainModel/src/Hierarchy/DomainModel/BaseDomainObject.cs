/*
 * Common base giving each domain object an integer Id that only subclasses can set.
 */
namespace Hierarchy.DomainModel
{
    public abstract class BaseDomainObject
    {
        protected BaseDomainObject()
        {

        }

        public virtual int Id { get; protected set; }
    }
}

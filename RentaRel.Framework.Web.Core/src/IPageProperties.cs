/*
 * Gives typed, read-only access to application properties; T must derive from BaseProperties.
 */
using System.Web;



namespace RentaRel.Framework.Web.Core
{
    public interface IPageProperties<T> where T : BaseProperties 
    {
        T AppProperties { get; }
    }
}

/*
 * Supplies the list of user roles for a given context object.
 */
using System.Collections;

namespace RentaRel.Framework.Menu.Integration
{
    public interface IAppInfoProvider
    {
        IList GetUserRoles(object a_context);
    }
}

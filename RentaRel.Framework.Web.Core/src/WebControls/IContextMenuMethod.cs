/*
 * Builds client script that attaches the menu to a target object by its ID.
 */
using System.Web;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IContextMenuMethod
    {
        string GenerateClientAttachScript(string a_TargetObjectID);
    }
}

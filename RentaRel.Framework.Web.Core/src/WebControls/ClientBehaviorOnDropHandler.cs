/*
 * Drop callback that receives the client ID of an ASP.NET control as a string.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
    public delegate void ClientBehaviorOnDropHandler(string a_strAspControlClientID);
}

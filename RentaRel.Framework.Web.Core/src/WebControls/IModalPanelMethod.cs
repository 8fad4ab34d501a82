/*
 * Client script accessors: show and hide function names, plus a method that builds a set-address
 * call for an object.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IModalPanelMethod
    {
        string Callback { get; set; }

        string ClientShowFunction { get; }

        string ClientHideFunction { get; }

        string ClientSetAddressFunction(string a_Object);
    }
}

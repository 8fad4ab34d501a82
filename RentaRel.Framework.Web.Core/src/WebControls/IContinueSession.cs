/*
 * Holds an int RefreshTime and a Service string, with further members from IContinueSessionMethod.
 */
using System.Web;

using RentaRel.Framework.Web.Core.Resources;
using RentaRel.Framework.Web.Core.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IContinueSession : IContinueSessionMethod
    {
        int RefreshTime { get; set; }

        string Service { get; set; }

        

    }
}

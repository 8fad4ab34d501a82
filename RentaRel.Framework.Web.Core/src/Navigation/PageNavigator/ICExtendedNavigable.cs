/*
 * Declares one parameterless hook, PreSaveState, with no return value.
 */
using System.Web.UI;

namespace RentaRel.Framework.Web.Core.Navigation.PageNavigator
{
    public interface ICExtendedNavigable 
    {
        void PreSaveState();
    }
}

/*
 * Moves the given navigation control to its previous position, ignoring an ApplicationException
 * whose message begins with the navigation index out-of-range text; any other ApplicationException
 * is rethrown.
 */
using System;
using RentaRel.BusinessPlatform.Common.Navigation.PageNavigation;

namespace RentaRel.BusinessPlatform.Web.Actions.Utility
{
    public static class ControlNavigatorProxy
    {
        public static void MovePrev(ICBaseControl a_navigationControl)
        {
            try
            {
                a_navigationControl.MovePrev(null);
            }
            catch (ApplicationException ex)
            {
                if (ex.Message.StartsWith("Navigation Index out of range.") == false)
                {
                    throw;
                }
            }
        }
    }
}

using System;

namespace RentaRel.BusinessPlatform.Web.Actions.ActionManager
{
    /// <summary>
    /// An action that cannot run as it is configured (e.g. its data key leads to no element).
    /// </summary>
    public class LightActionManagerException : Exception
    {
        public LightActionManagerException(string a_message) : base(a_message)
        {
        }
    }
}

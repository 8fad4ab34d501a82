/*
 * Maps the string names of the Primary and Secondary ProfileType values to their PolishResources
 * display labels; any other profile type name is absent as a key.
 */
using System.Collections.Generic;
using Vip.DomainModel.Role;
using RentaRel.Identity.Provider.WebControls.Role.Resources;

namespace RentaRel.Identity.Provider.WebControls.Role.Utils
{
    internal static class CommonConsts
    {
        internal static readonly IDictionary<string, string> ProfileTyp2PolishNames = new Dictionary<string, string>
        {
            { ProfileType.Primary.ToString(), PolishResources.Primary },
            { ProfileType.Secondary.ToString(), PolishResources.Secondary }
        };
    }
}

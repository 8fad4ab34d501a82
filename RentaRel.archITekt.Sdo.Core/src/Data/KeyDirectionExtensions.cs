/*
 * Maps each stored KeyDirection to the decision table KeyRole one to one, and back, using two
 * lookup tables.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Core.DecisionTable;

namespace RentaRel.archITekt.Sdo.Core.Data
{
    public static class KeyDirectionExtensions
    {
        private static readonly IReadOnlyDictionary<KeyDirection, KeyRole> DirectionRole = new Dictionary<KeyDirection, KeyRole>
        {
            [KeyDirection.Input] = KeyRole.Input,
            [KeyDirection.Output] = KeyRole.Output,
            [KeyDirection.Template] = KeyRole.Template,
            [KeyDirection.Ignored] = KeyRole.Ignored,
        };

        /// <summary>
        /// The reverse table is built by swapping keys and values. This requires distinct role
        /// values, or ToDictionary throws when the type initializes.
        /// </summary>
        private static readonly IReadOnlyDictionary<KeyRole, KeyDirection> RoleToDirection = DirectionRole
            .ToDictionary(i => i.Value, i => i.Key);

        /// <summary>
        /// A value outside the four mapped members throws KeyNotFoundException.
        /// </summary>
        public static KeyRole ToRole(this KeyDirection item) => DirectionRole[item];
        public static KeyDirection ToDirection(this KeyRole item) => RoleToDirection[item];
    }
}

/*
 * Debugger-facing summary of a KeyDimensions object that renders each dimension as one string
 * through DimensionBindingView.
 */
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    internal class KeyDimensionsView
    {
        public KeyDimensionsView(object dimensions)
        {
            Dimensions = GetDimensions(dimensions).Select(i => new DimensionBindingView(i).AlternativePaths).ToList();
        }

        private static IEnumerable<object> GetDimensions(object dimensions)
        {
            // Only the DecisionKey and DecisionKeyValue instantiations are recognised, and any
            // other object, including null, gives no dimensions.
            return dimensions switch
                   {
                       KeyDimensions<DecisionKey> keys => keys.Dimensions,
                       KeyDimensions<DecisionKeyValue> keys => keys.Dimensions,
                       _ => System.Array.Empty<object>()
                   };
        }

        public IReadOnlyList<string> Dimensions { get; }
    }
}

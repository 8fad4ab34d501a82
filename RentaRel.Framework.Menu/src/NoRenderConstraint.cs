/*
 * Render constraint that filters nothing and returns the very collection it receives, so items
 * pass through unchanged.
 */
using System.Collections.ObjectModel;

namespace RentaRel.Framework.Menu
{
    class NoRenderConstraint : IMenuRenderConstraint
    {
        public Collection<IMenuItem> FilterData(Collection<IMenuItem> a_data)
        {
            return a_data;
        }

        public object Context { get; set; }
    }
}

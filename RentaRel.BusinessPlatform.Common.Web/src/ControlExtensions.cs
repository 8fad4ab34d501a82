/*
 * Extension methods that list every descendant control of a given type below a control, excluding
 * the control itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace RentaRel.BusinessPlatform.Common.Web
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Yields this level's direct matches first, then recurses into each child in turn, whether
        /// it matches or not; each level's children are copied into an array when that level is
        /// reached.
        /// </summary>
        public static IEnumerable<T> FlattenChildren<T>(this Control control) where T : Control
        {
            var children = control.Controls.OfType<Control>().ToArray();
            return children.OfType<T>()
                .Concat(children.SelectMany(FlattenChildren<T>));
        }

        /// <summary>
        /// Every control below the control, as <see cref="FlattenChildren{T}"/> orders them.
        /// </summary>
        public static IEnumerable<Control> FlattenChildren(this Control control) => control.FlattenChildren<Control>();
    }
}

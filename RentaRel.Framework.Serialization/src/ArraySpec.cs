/*
 * Describes an array suffix by its rank and a bound flag: Resolve turns an element type into the
 * matching array type, and ToString prints the same suffix as text.
 */
namespace RentaRel.Framework.Serialization
{
    using System;

    /// <summary>
    /// used by XmlAttributeOverrides.
    /// </summary>
    /// <devdoc>
    ///    <para>
    /// Creates an override array.
    /// </para>
    /// </devdoc>
    internal class ArraySpec
    {
        private int dimensions;
        private bool bound;

        internal ArraySpec(int dimensions, bool bound)
        {
            this.dimensions = dimensions;
            this.bound = bound;
        }

        /// <summary>
        /// Bound wins over rank and yields the rank-1 multidimensional form printed as [*]; rank 1
        /// gives plain T[], and rank 3 gives T[,,], matching ToString's dimensions minus one
        /// commas.
        /// </summary>
        internal Type Resolve(Type type)
        {
            if (bound) return type.MakeArrayType(1);
            if (dimensions == 1) return type.MakeArrayType();
            return type.MakeArrayType(dimensions);
        }

        public override string ToString()
        {
            if (bound) return "[*]";
            string str = "[";
            for (int i = 1; i < dimensions; i++)
                str += ",";
            return str + "]";
        }
    }
}

/*
 * Delegate that returns an Assembly for a given assembly name.
 */
using System.Reflection;

namespace RentaRel.Framework.ReflectionUtilities {
    public delegate Assembly AssemblyRetriverMethod( string a_assemblyName );
}

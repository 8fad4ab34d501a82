/*
 * Class attribute naming one resource path and, optionally, the assembly it comes from; it may be
 * applied several times to a class.
 */
using System;

namespace RentaRel.Framework.Web.Core.WebControls
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ResourcePathAttribute : Attribute
    {
        public string Path { get; set; }
        public string Assembly { get; set; }

        public ResourcePathAttribute() { }

        /// <summary>
        /// Leaves Assembly null when no assembly is given.
        /// </summary>
        public ResourcePathAttribute(string a_strPath)
            : this(a_strPath, null) { }

        public ResourcePathAttribute(string a_strPath, string a_strAssembly)
        {
            Assembly = a_strAssembly;
            Path = a_strPath;
        }
    }
}

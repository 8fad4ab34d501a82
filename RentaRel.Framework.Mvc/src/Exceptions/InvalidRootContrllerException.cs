/*
 * Exceptions raised when a controller matches no registered root namespace, or when an invalid
 * controller is used at a given file and line.
 */
using System;
using System.Linq;

namespace RentaRel.Framework.Mvc.Exceptions
{
    public class InvalidRootContrllerException : Exception {
        /// <summary>
        /// The message gives the controller's namespace without its last segment, so A.B.Home shows
        /// A.B, then lists MvcNamespaces.RootNamespaces one per line after a dash.
        /// </summary>
        public InvalidRootContrllerException(Type controllerType)
            : base(string.Format("Unable to find correct root controller for namespace {0}.{1}Registered namespaces: {1} - {2}.",
                string.Join(".", Enumerable.Reverse(controllerType.Namespace.Split('.')).Skip(1).Reverse()),
                System.Environment.NewLine,
                string.Join("," + System.Environment.NewLine + " - ", MvcNamespaces.RootNamespaces))) { }

        public InvalidRootContrllerException(string fileName, int lineNumber)
            :base(String.Format("Invalid controller used in file \"{0}\" line {1}.", fileName, lineNumber)) { }
    }
}

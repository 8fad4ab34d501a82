/*
 * Exposes a PackageContext as an SDO execution host and service provider, with its expressions
 * supplied by a PackageExpressionGroupProvider built over the same package.
 */
using System;
using VTS2.Base.Expression;
using VTS2.Core.Blocks;

namespace RentaRel.archITekt.Sdo.Core
{
    public class PackageContextHost : ISdoExecutionHost, IServiceProvider
    {
        private readonly PackageContext _blockContext;

        public PackageContextHost(PackageContext package)
        {
            Expressions = new PackageExpressionGroupProvider(package);
            _blockContext = package;
        }
        public IExpressionGroupProvider Expressions { get; }
        public PackageContext PackageContext => FindRoot();
        /// <summary>
        /// Follows ParentPackage until it is null, again on every read; a package with no parent is
        /// its own root.
        /// </summary>
        private PackageContext FindRoot()
        {
            var root = _blockContext;
            while (root.ParentPackage != null)
            {
                root = root.ParentPackage;
            }
            return root;
        }

        /// <summary>
        /// Returns the package given to the constructor, not its root; any other service type gives
        /// null.
        /// </summary>
        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(PackageContext))
            {
                return _blockContext;
            }
            return null;
        }
    }
}

/*
 * Fills an expression group with the common functions and data trees that a block registers for a
 * package, using a private block subclass that does nothing else as the registrar.
 */
using VTS2.Base.Expression;
using VTS2.Core.Blocks;

namespace RentaRel.archITekt.Sdo.Core
{
    public class PackageExpressionGroupProvider : IExpressionGroupProvider
    {
        private readonly DummyBlock _context;

        public PackageExpressionGroupProvider(PackageContext package)
        {
            _context = new DummyBlock { Package = package };
        }
        public void FillExisting(ExpressionGroup group)
        {
            _context.RegisterCommonFunctionsAndDataTrees(group);
            // Runs after registration so that the ARG data provider added there is taken out of
            // the group again.
            group.UnregisterDataProvider("ARG");
        }
        #region BaseBlockReplica
        /// <summary>
        /// Neither input nor output, and ProcessData always returns false; only its Package is set.
        /// </summary>
        private class DummyBlock : BaseBlock
        {
            protected override bool IsInputBlock()
            {
                return false;
            }

            protected override bool IsOutputBlock()
            {
                return false;
            }

            protected override bool ProcessData(VTS2.Core.Links.LinkPort caller, VTS2.Base.Data.Query.QueryRecord what, RuntimeThreadContext context)
            {
                return false;
            }
        }
        #endregion
    }
}

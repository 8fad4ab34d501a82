
using Hierarchy.DomainModel;

using DT = Hierarchy.ServiceLayer;

namespace Hierarchy.ServiceLayer.Utils
{
    /// <summary>
    /// Prispieva k lepsej manipulacii s generickymi DTs
    /// </summary>        
    public sealed class HierarchyRelationDTFactory
    {
        #region Constructors

        /// <summary>
        /// Private constructor, pri typizovani zabran tvorbe objektu!
        /// </summary>
        private HierarchyRelationDTFactory()
        {
        }

        #endregion Constructors

        #region Public interface

        /// <summary>
        /// Hlavna metoda sluziaca na tvorbu DT.
        /// </summary>
        /// <param name="a_hierarchy">Hierarchicky vztah</param>
        /// <returns>DT hierarchickeho vztahu</returns>
        public static DT.HierarchyRelationDT Create<T>(HierarchyRelation<T> a_hierarchy) where T : HierarchyElement<T>
        {
            // The argument order is relation id, hierarchy id, slave id, master id. A null Master
            // or Slave throws NullReferenceException.
            return new DT.HierarchyRelationDT(a_hierarchy.Id, a_hierarchy.Hierarchy.Id, a_hierarchy.Slave.Id, a_hierarchy.Master.Id);
        }
        #endregion Public interface
    }
}

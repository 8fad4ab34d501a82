using RentaRel.Framework.Serialization.PlugIns.Repository;

namespace RentaRel.Framework.Serialization.PlugIns.API
{
	/// <summary>
	/// An object that represents a plug-in's identifier (id) valid during run-time.
    /// </summary>
    public class RuntimePlugInId
	{
        private int m_uniqueId;
        /// <summary>
        /// Unique id for plugins objects owned by this provider descriptor.
        /// </summary>
        public int UniqueId
        {
            get { return m_uniqueId; }
        }

        public RuntimePlugInId(int a_uniqueId)
        {
            m_uniqueId = a_uniqueId;
        }
    }
}

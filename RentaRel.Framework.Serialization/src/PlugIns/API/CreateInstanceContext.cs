/*
 * Value holder passed to instance creation, pairing the type being deserialized with the data bag
 * of the current run.
 */
using System; using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace RentaRel.Framework.Serialization.PlugIns.API
{
    public struct CreateInstanceContext
    {
        private readonly DataBag m_dataBag;
        private readonly Type m_deserializedType;

        public Type DeserializedType
        {
            get { return m_deserializedType; }
        }

        public DataBag DataBag
        {
            get { return m_dataBag; }
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public CreateInstanceContext(Type a_deserializedType, DataBag a_dataBag)
        {
            m_deserializedType = a_deserializedType;
            m_dataBag = a_dataBag;
        }

        #region Object''''''s Function Focus

        /// <summary>
        /// Hashing and equality use the ValueType defaults, which work on the two field values, so
        /// two contexts with the same type and the same bag compare equal.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return base.GetHashCode();
        }

        public override Boolean Equals(Object a_obj)
        {
            return base.Equals(a_obj);
        }

        public static Boolean operator ==(CreateInstanceContext a_first, CreateInstanceContext a_second)
        {
            return (Object)a_first != null && a_first.Equals(a_second);
        }

        public static Boolean operator !=(CreateInstanceContext a_first, CreateInstanceContext a_second)
        {
            return !(a_first == a_second);
        }

        #endregion
    }
}

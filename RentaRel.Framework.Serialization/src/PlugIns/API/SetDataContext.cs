/*
 * Holds what is needed to assign a deserialized value to a member: the target object, the member
 * descriptor and the run's data bag. It stores the three values as given and checks none of them;
 * equality and hashing use the ValueType defaults over those fields.
 */
using System; using System.Diagnostics; using RentaRel.Framework.Serialization.Common;

namespace RentaRel.Framework.Serialization.PlugIns.API
{
    /// <summary>
    /// Kontekst przypisania danych.
    /// </summary>
    public struct SetDataContext
    {
        /// <summary>
        /// Filled from the constructor's a_deserializedValue argument and returned by
        /// DeserializedObject.
        /// </summary>
        private readonly Object m_deserializedObject;
        private readonly MemberDescriptor m_deserializedMember;
        private readonly DataBag m_dataBag;

        /// <summary>
        /// Deserializowany obiekt.
        /// </summary>
        public Object DeserializedObject
        {
            get { return m_deserializedObject; }
        }

        /// <summary>
        /// Member deserializowany.
        /// </summary>
        public MemberDescriptor DeserializedMember
        {
            get { return m_deserializedMember; }
        }

        /// <summary>
        /// Data bag for passing data between different instances (embedded) of the same plug in.
        /// </summary>
        public DataBag DataBag
        {
            get { return m_dataBag; }
        }
        
        /// <summary>
        /// Konstruktor.
        /// </summary>
        public SetDataContext(Object a_deserializedValue, MemberDescriptor a_deserializedMember, DataBag a_dataBag)
        {
            m_deserializedObject = a_deserializedValue;
            m_deserializedMember = a_deserializedMember;
            // The bag is shared by reference, so data stored through it is visible to every other
            // holder of the same bag.
            m_dataBag = a_dataBag;
        }

        #region Object''''''s Function Focus

        public override Int32 GetHashCode()
        {
            return base.GetHashCode();
        }

        public override Boolean Equals(Object a_obj)
        {
            return base.Equals(a_obj);
        }

        public static Boolean operator ==(SetDataContext a_first, SetDataContext a_second)
        {
            return (Object)a_first != null && a_first.Equals(a_second);
        }

        public static Boolean operator !=(SetDataContext a_first, SetDataContext a_second)
        {
            return !(a_first == a_second);
        }

        #endregion
    }
}

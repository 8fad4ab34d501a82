/*
 * Handed to code that reads a member during serialization: it exposes the object and member
 * descriptor and collects the values to serialize into a list owned by the caller. Because the
 * struct holds only a reference to that list, every copy of the context adds to the same list.
 */
using System; using System.Diagnostics; using System.Collections.Generic;
using RentaRel.Framework.Serialization.Common;

namespace RentaRel.Framework.Serialization.PlugIns.API
{
    /// <summary>
    /// Kontekst pobrania danych.
    /// </summary>
    public struct GetDataContext
    {
        private readonly Object m_serializedObject;
        private readonly MemberDescriptor m_serializedMember;
        /// <summary>
        /// Supplied by the caller and never created here; a default-constructed context leaves it
        /// null.
        /// </summary>
        private readonly IList<Object> m_valuesToSerialize;

        /// <summary>
        /// Serializowany obiekt.
        /// </summary>
        public Object SerializedObject
        {
            [DebuggerStepThrough]
            get { return m_serializedObject; }
        }

        /// <summary>
        /// Member serializowanego obiektu.
        /// </summary>
        public MemberDescriptor SerializedMember
        {
            [DebuggerStepThrough]
            get { return m_serializedMember; }
        }

        /// <summary>
        /// Metoda udostępniająca sposób przekazania wartości do serializacji.
        /// </summary>
        /// <param name="a_value">Wartość do serializacji.</param>
        public void Serialize(Object a_value)
        {
            // Appends in call order, keeping duplicates and null values as they are. On a
            // default-constructed context the list is null and this throws NullReferenceException.
            m_valuesToSerialize.Add(a_value);
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public GetDataContext(Object a_serializedValue, MemberDescriptor a_serializedMember, IList<Object> a_valuesToSerialize)
        {
            m_serializedObject = a_serializedValue;
            m_serializedMember = a_serializedMember;
            m_valuesToSerialize = a_valuesToSerialize;
        }

        #region Object''''''s Function Focus

        public override Int32 GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// ValueType.Equals compares all three fields, so the list is compared by its own Equals,
        /// which is reference identity unless the list type overrides it.
        /// </summary>
        public override Boolean Equals(Object a_obj)
        {
            return base.Equals(a_obj);
        }

        public static Boolean operator ==(GetDataContext a_first, GetDataContext a_second)
        {
            return (Object)a_first != null && a_first.Equals(a_second);
        }

        public static Boolean operator !=(GetDataContext a_first, GetDataContext a_second)
        {
            return !(a_first == a_second);
        }

        #endregion
    }
}

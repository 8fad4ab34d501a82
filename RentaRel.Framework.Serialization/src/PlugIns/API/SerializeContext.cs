/*
 * Describes one member being serialized: the value, the member's wrapper and type taken from its
 * descriptor, the attribute provider, and the surrounding serialization context. The writer is not
 * stored in the struct but is read from that context on each access, so it always reflects the
 * context's current writer. Equality and hashing use the ValueType defaults over the five fields.
 */
using System; using System.Diagnostics; using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.Serialization;

namespace RentaRel.Framework.Serialization.PlugIns.API
{
    /// <summary>
    /// Kontekst serializacji.
    /// </summary>
    public struct SerializeContext
    {
        private readonly Type m_serializedType;
        /// <summary>
        /// Only the wrapper is kept, not the descriptor itself, so anything else the descriptor
        /// carries cannot be reached from this context.
        /// </summary>
        private readonly MemberInfoWrapper m_serializedMember;
        private readonly Object m_serializedValue;
        private readonly SerializationContext m_context;
        private readonly System.Reflection.ICustomAttributeProvider m_attributeProvider;

        /// <summary>
        /// Member serializowany.
        /// </summary>
        public MemberInfoWrapper SerializedMember
        {
            [DebuggerStepThrough]
            get { return m_serializedMember; }
        }

        /// <summary>
        /// Typ serializowany.
        /// </summary>
        public Type SerializedType
        {
            [DebuggerStepThrough]
            get { return m_serializedType; }
        }

        /// <summary>
        /// Reads through m_context each time; on a default-constructed context m_context is null
        /// and this throws NullReferenceException.
        /// </summary>
        public Object Writer
        {
            [DebuggerStepThrough]
            get { return m_context.Writer; }
        }

        /// <summary>
        /// Kontekst serializacji wewnątrz którego się obecnie poruszamy.
        /// </summary>
        public SerializationContext Context
        {
            [DebuggerStepThrough]
            get { return m_context; }
        }

        /// <summary>
        /// Serializowany obiekt.
        /// </summary>
        public Object SerializedValue
        {
            [DebuggerStepThrough]
            get { return m_serializedValue; }
        }

        public System.Reflection.ICustomAttributeProvider AttributeProvider
        {
            [DebuggerStepThrough]
            get { return m_attributeProvider; }
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public SerializeContext(Object a_serializedValue, MemberDescriptor a_serializedMember, SerializationContext a_context, System.Reflection.ICustomAttributeProvider a_attributeProvider)
        {
            m_serializedValue = a_serializedValue;
            // The descriptor is read here for the wrapper and the type and is not stored, so later
            // changes to it do not show up in this context.
            m_serializedMember = a_serializedMember.MemberInfoWrapper;
            m_serializedType = a_serializedMember.Type;
            m_context = a_context;
            m_attributeProvider = a_attributeProvider;
        }

        #region Object''''''s Function Focus

        /// <summary>
        /// Zwraca wartość mieszającą hashowania.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Metoda sprawdza czy obiekty są sobie porównywalne.
        /// </summary>
        /// <param name="a_obj">Porównywany obiekt.</param>
        public override Boolean Equals(Object a_obj)
        {
            // The comparison also covers the serialization context and the attribute provider, not
            // only the value and the member.
            return base.Equals(a_obj);
        }

        /// <summary>
        /// Operator równości.
        /// </summary>
        public static Boolean operator ==(SerializeContext a_first, SerializeContext a_second)
        {
            return (Object)a_first != null && a_first.Equals(a_second);
        }

        /// <summary>
        /// Operator różności.
        /// </summary>
        public static Boolean operator !=(SerializeContext a_first, SerializeContext a_second)
        {
            return !(a_first == a_second);
        }

        #endregion
    }
}

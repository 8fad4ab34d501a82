using System; using System.Diagnostics;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.Deserialization;

namespace RentaRel.Framework.Serialization.PlugIns.API
{
    /// <summary>
    /// Kontekst deserializacji.
    /// </summary>
    public struct DeserializeContext
    {
        private readonly Type m_deserializedType;
        private readonly MemberDescriptor m_memberDescriptor;
        private readonly Object m_reader;
        private readonly DeserializationContext m_deserializationContext;
        private readonly DataBag m_dataBag;
        private readonly System.Reflection.ICustomAttributeProvider m_attributeProvider;

        /// <summary>
        /// Get member descriptor.
        /// </summary>
        public MemberDescriptor DeserializedMember
        {
            get { return m_memberDescriptor; }
        }

        /// <summary>
        /// Typ deserializowanego obiektu.
        /// </summary>
        public Type DeserializedType
        {
            [DebuggerStepThrough]
            get { return m_deserializedType; }
        }

        /// <summary>
        /// Kontekst deserializacji.
        /// </summary>
        public DeserializationContext Context
        {
            [DebuggerStepThrough]
            get { return m_deserializationContext; }
        }

        /// <summary>
        /// Aktualnie używany reader.
        /// </summary>
        public Object Reader
        {
            get { return m_reader; }
        }

        /// <summary>
        /// Data bag for passing data between different instances (embedded) of the same plug in.
        /// </summary>
        public DataBag DataBag
        {
            get { return m_dataBag; }
        }

        public System.Reflection.ICustomAttributeProvider AttributeProvider
        {
            [DebuggerStepThrough]
            get { return m_attributeProvider; }
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public DeserializeContext(MemberDescriptor a_memberDescriptor, DeserializationContext a_deserializationContext, System.Reflection.ICustomAttributeProvider a_attributeProvider)
        {
            m_deserializationContext = a_deserializationContext;
            m_memberDescriptor = a_memberDescriptor;
            // The deserialized type is taken from the member descriptor, so a_memberDescriptor
            // must not be null.
            m_deserializedType = a_memberDescriptor.Type;
            // Reader and DataBag are copied from the deserialization context when the struct is
            // built, so a_deserializationContext must not be null.
            m_reader = a_deserializationContext.Reader;
            m_dataBag = a_deserializationContext.DataBag;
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
            return base.Equals(a_obj);
        }

        /// <summary>
        /// Operator równości.
        /// </summary>
        public static Boolean operator ==(DeserializeContext a_first, DeserializeContext a_second)
        {
            // The boxed struct is never null; the result is that of Equals.
            return (Object)a_first != null && a_first.Equals(a_second);
        }

        /// <summary>
        /// Operator różności.
        /// </summary>
        public static Boolean operator !=(DeserializeContext a_first, DeserializeContext a_second)
        {
            return !(a_first == a_second);
        }

        #endregion
    }
}

using System;
using System.Reflection;

namespace RentaRel.Framework.Serialization.Common
{
    /// <summary>
    /// Abstrakcyjna klasa wrappera dla polimorficznej klasy MemberInfo.
    /// </summary>
    public abstract class MemberInfoWrapper : ICustomAttributeProvider
    {
        #region pola prywatne

        /// <summary>
        /// Owinięty przez wrapper obiekt polimorficzny typu MemberInfo.
        /// </summary>
        private readonly MemberInfo m_internalMemberInfo;

        #endregion

        #region metody i właściwości protected

        /// <summary>
        /// Właściwość chroniona tylko do odczytu. Zwraca wewnątrz owinięy
        /// obiekt typu MemberInfo.
        /// </summary>
        protected MemberInfo InternalMemberInfo
        {
            get 
            {
                return m_internalMemberInfo;
            }
        }

        #endregion

        #region ctor-y

        /// <summary>
        /// Konstruktor chroniony przyjmuje parametr typu MemberInfo
        /// (będący wewnątrz owiniętym obiektem).
        /// </summary>
        /// <param name="a_memberInfo">Obiekt typu MemberInfo</param>
        protected MemberInfoWrapper(MemberInfo a_memberInfo)
        {
            m_internalMemberInfo = a_memberInfo;
        }

        #endregion

        #region abstrakcyjne składowe
        
        /// <summary>
        /// Każda implementacja klasy abstrakcyjnej <see cref="MemberInfoWrapper"/> 
        /// musi posiadać właściwość &lt;see cref="UniqueName"/&gt; (tylko do odczytu) zwracającą 
        /// unikalną nazwę wrappowego obiektu.
        /// </summary>
        public abstract String UniqueName { get; }

        #endregion


        #region operatory
        
        /// <summary>
        /// Operator dokonujący konwersji z MemberInfoWrapper do MemberInfo.
        /// </summary>
        /// <param name="a_memberInfoWrapper">
        /// Obiekt wejściowy typu MemberInfoWrapper
        /// </param>
        /// <returns>Obiekt docelowy typu MemberInfo owinięty przez parametr wejściowy</returns>
        public static explicit operator MemberInfo(MemberInfoWrapper a_memberInfoWrapper)
        {
            return a_memberInfoWrapper.InternalMemberInfo;
        }

        #endregion

        #region overridy wirtualne

        /// <summary>
        /// Implementacja metody <see cref="ICustomAttributeProvider.GetCustomAttributes(bool)"/> 
        /// z interfejsu <see cref="ICustomAttributeProvider"/>.
        /// </summary>
        public virtual Object[] GetCustomAttributes(bool a_inherit)
        {
            // Attribute queries go to the wrapped member, so a wrapper can be passed anywhere an
            // attribute provider is expected.
            return m_internalMemberInfo.GetCustomAttributes(a_inherit);
        }

        /// <summary>
        /// Implementacja metody <see cref="ICustomAttributeProvider.GetCustomAttributes(Type, bool)"/> 
        /// z interfejsu <see cref="ICustomAttributeProvider"/>.
        /// </summary>
        public virtual Object[] GetCustomAttributes(Type a_attributeType, bool a_inherit)
        {
            return m_internalMemberInfo.GetCustomAttributes(a_attributeType, a_inherit);
        }

        /// <summary>
        /// Implementacja metody <see cref="ICustomAttributeProvider.IsDefined(Type, bool)"/> 
        /// z interfejsu <see cref="ICustomAttributeProvider"/>.
        /// </summary>
        public virtual bool IsDefined(Type a_attributeType, bool a_inherit)
        {
            return m_internalMemberInfo.IsDefined(a_attributeType, a_inherit);
        }

        /// <summary>
        /// Implementacja składowej <see cref="MemberInfo.DeclaringType"/> klasy bazowej MemberInfo.
        /// </summary>
        public virtual Type DeclaringType
        {
            get
            {
                return m_internalMemberInfo.DeclaringType;
            }
        }

        /// <summary>
        /// Implementacja właściwości <see cref="MemberInfo.MemberType"/>
        /// z klasy bazowej MemberInfo.
        /// </summary>
        public virtual MemberTypes MemberType
        {
            get
            {
                return m_internalMemberInfo.MemberType;
            }
        }

        /// <summary>
        /// Implementacja właściwości <see cref="MemberInfo.Name"/>
        /// z klasy bazowej MemberInfo.
        /// </summary>
        public virtual String Name
        {
            get
            {
                return m_internalMemberInfo.Name;
            }
        }

        /// <summary>
        /// Implementacja metody <see cref="Object.Equals(Object)"/> 
        /// z klasy <see cref="Object"/>.
        /// </summary>
        public override bool Equals(Object a_object)
        {
            // Two wrappers are equal when they wrap equal MemberInfo objects, even if their
            // wrapper classes differ.
            MemberInfoWrapper l_memberInfoWrapper = a_object as MemberInfoWrapper;

            return l_memberInfoWrapper != null &&
                   m_internalMemberInfo.Equals(l_memberInfoWrapper.InternalMemberInfo);
        }

        /// <summary>
        /// Implementacja metody <see cref="Object.GetHashCode()"/> 
        /// z klasy <see cref="Object"/>.
        /// </summary>
        public override int GetHashCode()
        {
            return m_internalMemberInfo.GetHashCode();
        }

        #endregion

        public Type GetSerializedType
        {
            get { return m_internalMemberInfo.GetSerializedType(); }
        }
    }
}

using System;
using System.Reflection;

namespace RentaRel.Framework.Serialization.Common
{
    /// <summary>
    /// Wrapper klasy <see cref="PropertyInfo"/>.
    /// </summary>
    public class PropertyInfoWrapper : MemberInfoWrapper
    {
        #region metody i właściwości protected

        /// <summary>
        /// Właściwość chroniona zwraca wewnątrz owinięty 
        /// obiekt typu <see cref="PropertyInfo"/> rzutowany
        /// na aktualnie wrappowany typ.
        /// </summary>
        protected PropertyInfo InternalPropertyInfo 
        {
            get 
            {
                return (PropertyInfo)InternalMemberInfo;
            }
        }

        #endregion

        #region ctor-y

        /// <summary>
        /// Konstruktor przyjmujący jeden parametr w postaci obiektu
        /// typu <see cref="PropertyInfo"/> (będący wewnątrz owiniętym obiektem).
        /// </summary>
        /// <param name="a_propertyInfo">Obiekt typu PropertyInfo</param>
        public PropertyInfoWrapper(PropertyInfo a_propertyInfo) : base(a_propertyInfo)
        {
        }

        #endregion

        #region właściwosci 

        /// <summary>
        /// Właściwość zwraca informację o tym, czy istnieje możliwość odczytu.
        /// </summary>
        public bool CanRead
        {
            get 
            {
                return InternalPropertyInfo.CanRead;
            }
        }

        /// <summary>
        /// Właściwość zwraca informację o tym, czy istnieje możliwość zapisu.
        /// </summary>
        public bool CanWrite
        {
            get 
            {
                return InternalPropertyInfo.CanWrite;
            }
        }

        /// <summary>
        /// Właściwość zwraca informację mówiącą o tym, czy metoda ustawiająca
        /// wartość właściwości jest publiczna.
        /// </summary>
        public bool IsPublic
        {
            get
            {
                // GetSetMethod() without arguments returns only a public setter, so a property
                // with a non-public setter, or with no setter, gives false.
                return InternalPropertyInfo.GetSetMethod()?.IsPublic ?? false;
            }
        }

        #endregion

        #region overridy
        /// <summary>
        /// Implementacja właściwości <see cref="UniqueName"/> zwracająca 
        /// unikalną kwalifikowaną nazwę właściwości typu <see cref="PropertyInfo"/>.
        /// </summary>
        public override String UniqueName
        {
            get 
            {
                // Indexers of a type share their name, so overloads of an indexer get the same
                // UniqueName.
                return InternalMemberInfo.DeclaringType.AssemblyQualifiedName + "." + InternalMemberInfo.Name;
            }
        }
        #endregion

        #region operatory
        /// <summary>
        /// Operator dokonujący konwersji z <see cref="PropertyInfoWrapper"/> do <see cref="PropertyInfo"/>.
        /// </summary>
        /// <param name="a_propertyInfoWrapper">Obiekt wejściowy typu <see cref="PropertyInfoWrapper"/></param>
        /// <returns>Obiekt docelowy typu <see cref="PropertyInfo"/> owinięty przez parametr wejściowy</returns>
        public static explicit operator PropertyInfo(PropertyInfoWrapper a_propertyInfoWrapper)
        {
            return a_propertyInfoWrapper.InternalPropertyInfo;
        }
        #endregion

        #region właściwości publiczne

        /// <summary>
        /// Właściwość zwraca typ właściwości.
        /// </summary>
        public Type PropertyType
        {
            get
            {
                return InternalPropertyInfo.PropertyType;
            }
        }

        #endregion
    }
}

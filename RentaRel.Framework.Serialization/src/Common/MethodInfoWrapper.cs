using System;
using System.Reflection;

namespace RentaRel.Framework.Serialization.Common
{
    /// <summary>
    /// Wrapper dla klasy <see cref="MethodInfo"/>.
    /// </summary>
    public class MethodInfoWrapper : MemberInfoWrapper
    {
        #region metody i właściwości chronione

        /// <summary>
        /// Właściwość zwraca wewnątrz owinięty obiekt typu <see cref="MethodInfo"/>.
        /// </summary>
        protected MethodInfo InternalMethodInfo { get { return (MethodInfo)InternalMemberInfo; } }

        #endregion

        #region ctor-y

        /// <summary>
        /// Konstruktor posiada jeden parametr typu <see cref="MethodInfo"/>
        /// (będący obiektem wewnątrz owiniętym).
        /// </summary>
        /// <param name="a_methodInfo">Obiekt typu MethodInfo</param>
        public MethodInfoWrapper(MethodInfo a_methodInfo) : base(a_methodInfo)
        {
        }

        #endregion
        #region overridy metod i właściwości wirtualnych

        /// <summary>
        /// Implementacja właściwości <see cref="UniqueName"/> zwracająca 
        /// unikalną kwalifikowaną nazwę obiektu typu <see cref="MethodInfo"/>.
        /// </summary>
        public override String UniqueName
        {
            get 
            {
                // Overloads share a name, so overloaded methods of one type get the same
                // UniqueName.
                return InternalMemberInfo.DeclaringType.AssemblyQualifiedName + "." + InternalMemberInfo.Name;
            }
        }

        #endregion

        #region operatory

        /// <summary>
        /// Operator dokonujący konwersji z <see cref="MethodInfoWrapper"/> do <see cref="MethodInfo"/>.
        /// </summary>
        /// <param name="a_methodInfoWrapper">Obiekt wejściowy typu <see cref="MethodInfoWrapper"/></param>
        /// <returns>Obiekt docelowy typu <see cref="MethodInfo"/> owinięty przez parametr wejściowy</returns>
        public static explicit operator MethodInfo(MethodInfoWrapper a_methodInfoWrapper)
        {
            return a_methodInfoWrapper.InternalMethodInfo;
        }

        #endregion

        #region właściwości publiczne
        
        /// <summary>
        /// Właściwość zwraca typ "zwracany" przez wrappowaną metodę.
        /// </summary>
        public Type ReturnType 
        {
            get
            {
                return InternalMethodInfo.ReturnType;
            }
        }

        #endregion
    }
}

using System;
using System.Reflection;

namespace RentaRel.Framework.Serialization.Common
{
    /// <summary>
    /// Wrapper klasy FieldInfo.
    /// </summary>
    public class FieldInfoWrapper : MemberInfoWrapper
    {
        #region metody i właściwości protected

        /// <summary>
        /// Właściwość zwraca wewnątrz owinięty obiekt typu FieldInfo.
        /// </summary>
        protected FieldInfo InternalFieldInfo
        {
            get 
            {
                return (FieldInfo)InternalMemberInfo;
            }
        }

        #endregion

        #region ctor-y
        
        /// <summary>
        /// Konstruktor przyjmuje parametr typu FieldInfo 
        /// (będący wewnątrz owiniętym obiektem).
        /// </summary>
        /// <param name="a_fieldInfo">Obiekt typu FieldInfo</param>
        public FieldInfoWrapper(FieldInfo a_fieldInfo) : base(a_fieldInfo)
        { }

        #endregion

        #region overridy

        /// <summary>
        /// Implementacja właściwości <see cref="UniqueName"/> zwracająca 
        /// unikalną kwalifikowaną nazwę obiektu typu FieldInfo.
        /// </summary>
        public override String UniqueName
        {
            get 
            {
                // The declaring type's assembly-qualified name makes a field differ from a field
                // with the same name declared on another type.
                return InternalMemberInfo.DeclaringType.AssemblyQualifiedName + "." + InternalMemberInfo.Name;
            }
        }

        #endregion

        #region operatory
        
        /// <summary>
        /// Operator dokonujący konwersji z FieldInfoWrapper do FieldInfo.
        /// </summary>
        /// <param name="a_fieldInfoWrapper">Obiekt wejściowy typu FieldInfoWrapper</param>
        /// <returns>Obiekt docelowy typu FieldInfo owinięty przez parametr wejściowy</returns>
        public static explicit operator FieldInfo(FieldInfoWrapper a_fieldInfoWrapper)
        {
            // A null wrapper throws NullReferenceException.
            return a_fieldInfoWrapper.InternalFieldInfo;
        }

        #endregion

        #region właściwości publiczne

        /// <summary>
        /// Właściwość zwraca typ "pola".
        /// </summary>
        public Type FieldType
        {
            get 
            {
                return InternalFieldInfo.FieldType;
            }
        }

        /// <summary>
        /// Właściwość zwraca informację mówiącą o tym, czy pole jest publiczne.
        /// </summary>
        public bool IsPublic
        {
            get
            {
                return InternalFieldInfo.IsPublic;
            }
        }

        #endregion
    }
}

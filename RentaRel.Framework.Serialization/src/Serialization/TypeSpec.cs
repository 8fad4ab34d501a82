using System;
using System.Linq;

namespace RentaRel.Framework.Serialization.Serialization
{
    /// <summary>
    /// Nazwa typu w zapisie serializera: krótka ("asm:Ns.Typ(asm:Ns.Arg)" lub skrót z
    /// <see cref="XmlSerializersConfiguration.TypeShortcuts"/>) i długa, rozumiana przez <see cref="Type.GetType(string)"/>.
    /// </summary>
    public sealed class TypeSpec
    {
        #region pola prywatne

        private readonly CSharpLikeTypeNameParser m_parsedName;

        #endregion

        #region ctor-y

        private TypeSpec(CSharpLikeTypeNameParser a_parsedName)
        {
            m_parsedName = a_parsedName;
        }

        #endregion

        #region metody publiczne

        /// <summary>
        /// Parsuje nazwę w zapisie krótkim. Nazwa, której parser nie przyjmuje (np. w starym zapisie
        /// z ", Culture="), kończy się wyjątkiem.
        /// </summary>
        /// <param name="a_typeName">nazwa typu w zapisie krótkim</param>
        public static TypeSpec Parse(string a_typeName)
        {
            CSharpLikeTypeNameParser l_parsedName = CSharpLikeTypeNameParser.ParseTypeName(a_typeName);
            if (l_parsedName == null)
                throw new FormatException("Nie można sparsować nazwy typu: " + a_typeName);
            return new TypeSpec(l_parsedName);
        }

        /// <summary>
        /// Zwraca nazwę w zapisie .NET, np. "System.Collections.Generic.List`1[[System.Int32, mscorlib]], mscorlib".
        /// </summary>
        public string ToLongString()
        {
            return m_parsedName.PrintTypeName();
        }

        /// <summary>
        /// Zwraca nazwę typu w zapisie krótkim, odwrotność <see cref="Parse"/>.
        /// </summary>
        public static string GetFriendlyName(Type a_type)
        {
            return CSharpLikeTypeNameParser.GetFriendlyName(a_type);
        }

        /// <summary>
        /// Zwraca nazwę typu tak, jak wygląda w kodzie C#, np. "System.Collections.Generic.List&lt;System.Int32&gt;";
        /// służy do nazywania generowanych metod.
        /// </summary>
        public static string GetCodeName(Type a_type)
        {
            if (a_type.IsArray)
                return GetCodeName(a_type.GetElementType()) + "[" + new string(',', a_type.GetArrayRank() - 1) + "]";
            string l_name = (a_type.FullName ?? a_type.Name).Replace('+', '.');
            if (!a_type.IsGenericType)
                return l_name;
            int l_tick = l_name.IndexOf('`');
            if (l_tick >= 0)
                l_name = l_name.Substring(0, l_tick);
            return l_name + "<" + String.Join(",", a_type.GetGenericArguments().Select(GetCodeName)) + ">";
        }

        #endregion
    }
}

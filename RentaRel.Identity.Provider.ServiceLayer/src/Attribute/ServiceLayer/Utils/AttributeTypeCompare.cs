using System;
using Attribute.DomainModel;

namespace Attribute.ServiceLayer.Utils
{
    /// <summary>
    /// Klasa pomocnicza służąca do porównywania typów atrybutów.
    /// </summary>
    public sealed class AttributeTypeCompare
    {
        private AttributeTypeCompare()
        {
        }

        /// <summary>
        /// Metoda porównuje zgodność typów atrybutu i szablonu (czyli wartości 'typu' wyznaczonego za pomocą AttributeTypeFactory.Type i DomainModel.Attribute.AttributeType).
        /// </summary>
        /// <returns>True jeśli typy są zgodne, false w przypadku braku zgodności.</returns>
        public static bool Compare(AttributeTypeFactory.Type a_type1, AttributeType a_type2)
        {
            // Each factory type is compatible only with its matching attribute type.
            return (a_type2 is BoolAttributeType && a_type1 == AttributeTypeFactory.Type.Bool)
                   || (a_type2 is StringAttributeType && a_type1 == AttributeTypeFactory.Type.String)
                   || (a_type2 is IntAttributeType && a_type1 == AttributeTypeFactory.Type.Int)
                   || (a_type2 is DecimalAttributeType && a_type1 == AttributeTypeFactory.Type.Decimal)
                   || (a_type2 is ChoiceAttributeType && a_type1 == AttributeTypeFactory.Type.Choice);
        }
    }
}

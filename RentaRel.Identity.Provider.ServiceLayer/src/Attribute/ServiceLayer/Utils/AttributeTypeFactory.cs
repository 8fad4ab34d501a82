using System;
using Attribute.DomainModel;

namespace Attribute.ServiceLayer.Utils
{
    /// <summary>
    /// Klasa pomocnicza służąca do tworzenia wystąpień dowolnych typów atrybutów.
    /// </summary>
    public sealed class AttributeTypeFactory
    {
        private AttributeTypeFactory()
        {
        }

        /// <summary>
        /// Metoda tworząca obiekt AttributeType wybranego typu.
        /// </summary>
        /// <param name="a_type">Typ atrybutu.</param>
        /// <returns>Stworzony obiekt.</returns>
        public static AttributeType CreateAttributeType(Type a_type)
        {
            // Each enum value yields a fresh instance; callers must not expect a shared one.
            switch (a_type)
            {
                case Type.Bool:
                    return new BoolAttributeType();
                case Type.Int:
                    return new IntAttributeType();
                case Type.Decimal:
                    return new DecimalAttributeType();
                case Type.String:
                    return new StringAttributeType();
                case Type.Choice:
                    return new ChoiceAttributeType();
                default:
                    // After raising the domain event a null is returned, so callers need a null
                    // check for values outside the enum.
                    DomainModel.Events.DomainEvents.TypeNotSupported.Raise();
                    return null;
            }
        }

        /// <summary>
        /// Rodzaj atrybutu.
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// Bool.
            /// </summary>
            Bool,

            /// <summary>
            /// Int.
            /// </summary>
            Int,

            /// <summary>
            /// String.
            /// </summary>
            String,

            /// <summary>
            /// Decimal.
            /// </summary>
            Decimal,

            /// <summary>
            /// Choice.
            /// </summary>
            Choice
        }
    }
}

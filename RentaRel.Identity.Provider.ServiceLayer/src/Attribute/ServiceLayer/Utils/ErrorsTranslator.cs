/*
 * Translates an attribute domain event into a localized message from the Attribute_ServiceLayer
 * resources. GetErrorMessage compares the event with each known DomainEvents instance in turn and
 * returns the matching text. Any other event falls through to the UnknownErrorType message.
 */
using Attribute.DomainModel;
using Attribute.DomainModel.Events;
using RentaRel.Identity.Provider.ServiceLayer.Attribute.Resources;

namespace Attribute.ServiceLayer.Utils
{
    /// <summary>
    /// Translator błędów.
    /// </summary>
    public class ErrorsTranslator
    {
        /// <summary>
        /// Metoda zwracająca zlokalizowany komunikat przypisany do dostarczonego zdarzenia domenowego.
        /// </summary>
        /// <param name="event">Rzucone zdarzenie domenowe.</param>
        /// <returns>Zlokalizowany komunikat.</returns>
        public static string GetErrorMessage(DomainModelEvents.DomainEvent @event)
        {
            // Each check compares with == against a shared DomainEvents value, and the first match
            // wins.
            if (@event == DomainEvents.EmptyValue)
            {
                return Attribute_ServiceLayer.AttributeValueCannotBeEmpty;
            }

            if (@event == DomainEvents.MinValue)
            {
                return Attribute_ServiceLayer.AttributeValueIsToSmall;
            }

            if (@event == DomainEvents.MaxValue)
            {
                return Attribute_ServiceLayer.AttributeValueIsToBig;
            }

            if (@event == DomainEvents.MinLength)
            {
                return Attribute_ServiceLayer.AttributeValueHasNotEnoughChars;
            }

            if (@event == DomainEvents.MaxLength)
            {
                return Attribute_ServiceLayer.AttributeValueHasToManyChars;
            }

            if (@event == DomainEvents.IncorrectFormatValue)
            {
                return Attribute_ServiceLayer.AttributeValueIncorrectFormat;
            }

            if (@event == DomainEvents.IncorrectTypeValue)
            {
                return Attribute_ServiceLayer.AttributeValueIncorrectType;
            }

            // This fallback covers every event without a branch above, so a newly added domain
            // event gets the generic message until a branch is added for it.
            return Attribute_ServiceLayer.UnknownErrorType;
        }
    }
}

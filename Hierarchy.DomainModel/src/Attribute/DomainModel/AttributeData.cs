/*
 * Holds an attribute value in one nullable slot per kind; each attribute type reads and writes
 * only its own slot.
 */
namespace Attribute.DomainModel
{
    public class AttributeData
    {
        public virtual bool? BoolValue { get; set; }
        public virtual decimal? DecimalValue { get; set; }
        public virtual int? IntValue { get; set; }
        public virtual string StringValue { get; set; }
        public virtual string ChoiceValue { get; set; }

        /// <summary>
        /// Empty strings count as unset, so "" in both text slots still reads as empty.
        /// </summary>
        public virtual bool IsEmpty => BoolValue == null && DecimalValue == null && IntValue == null &&
                                       string.IsNullOrEmpty(StringValue) && string.IsNullOrEmpty(ChoiceValue);
    }
}

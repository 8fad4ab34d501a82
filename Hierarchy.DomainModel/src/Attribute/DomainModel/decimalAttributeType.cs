/*
 * Decimal attribute kind stored in the DecimalValue slot, with optional inclusive bounds. Input is
 * parsed from its string form, so validation and storage both follow decimal.TryParse and the
 * current culture's number format.
 */
using System;
using System.Collections.Generic;
using Attribute.DomainModel.Events;
using DomainModelEvents;

namespace Attribute.DomainModel
{
    public class DecimalAttributeType : AttributeType
    {
        public virtual Nullable<decimal> MaxValue { get; protected set; }

        public virtual Nullable<decimal> MinValue { get; protected set; }

        public override object ExtractValue(AttributeData a_data)
        {
            if (a_data != null)
                if (a_data.DecimalValue != null)
                    return a_data.DecimalValue.Value;

            return null;
        }

        public override void SetValue(object a_value, AttributeData a_data, IList<DomainEvent> a_result, bool a_required)
        {
            // Validation and storage parse the same string, so the value that passed is the one
            // written; null or blank input that passes writes nothing and keeps the old value.
            if (ValidateValue(a_value, a_result, a_required))
            {
                decimal newValue;
                if (a_value != null && decimal.TryParse(a_value.ToString(), out newValue))
                    a_data.DecimalValue = newValue;
            }
        }

        public override bool ValidateValue(object a_value, IList<DomainEvent> a_result, bool a_required)
        {
            DomainEvent message = null;

            if (a_value != null && !string.IsNullOrEmpty(a_value.ToString()))
            {
                decimal valueToCheck;
                if (decimal.TryParse(a_value.ToString(), out valueToCheck))
                {
                    // Bounds are inclusive and only the first failure is reported: with MinValue 1
                    // and MaxValue 10, 0.5 gives MinValue, 10 passes and 10.01 gives MaxValue.
                    if (MinValue != null)
                        if (valueToCheck < MinValue.Value)
                            message = DomainEvents.MinValue;

                    if (message == null && MaxValue != null)
                        if (valueToCheck > MaxValue.Value)
                            message = DomainEvents.MaxValue;
                }
                else
                    message = DomainEvents.IncorrectTypeValue;
            }
            else
            {
                if (a_required)
                    message = DomainEvents.EmptyValue;
            }

            if (a_result != null && message != null)
                a_result.Add(message);

            return message == null;
        }

        /// <summary>
        /// Each bound changes only when its argument parses; null or unparsable input keeps the
        /// current bound, so bounds cannot be removed here.
        /// </summary>
        public override void Update(Object a_min, Object a_max, String a_pattern)
        {
            decimal newMin;
            if (a_min != null && decimal.TryParse(a_min.ToString(), out newMin))
                MinValue = newMin;

            decimal newMax;
            if (a_max != null && decimal.TryParse(a_max.ToString(), out newMax))
                MaxValue = newMax;
        }

        /// <summary>
        /// Unlike Update, the bounds are assigned as given, so a null argument clears that bound.
        /// </summary>
        public virtual void SetImportedValues(int a_id, string a_description, string a_typeName, object a_min, object a_max)
        {
            SetImportedValues(a_id, a_description, a_typeName);
            MaxValue = (decimal?)a_max;
            MinValue = (decimal?)a_min;
        }
    }
}

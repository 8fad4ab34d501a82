/*
 * Integer attribute kind stored in the IntValue slot, with optional inclusive bounds; input is
 * parsed from its string form with int.TryParse, which rejects fractions and values outside the
 * int range.
 */
using System;
using System.Collections.Generic;
using Attribute.DomainModel.Events;
using DomainModelEvents;

namespace Attribute.DomainModel
{
    public class IntAttributeType : AttributeType
    {
        public virtual Nullable<int> MaxValue { get; protected set; }

        public virtual Nullable<int> MinValue { get; protected set; }

        public override object ExtractValue(AttributeData a_data)
        {
            if (a_data != null)
                if (a_data.IntValue != null)
                    return a_data.IntValue.Value;

            return null;
        }

        public override void SetValue(object a_value, AttributeData a_data, IList<DomainEvent> a_result, bool a_required)
        {
            // Null or blank input that passes writes nothing, so the old value stays.
            if (ValidateValue(a_value, a_result, a_required))
            {
                int newValue;
                if (a_value != null && int.TryParse(a_value.ToString(), out newValue))
                    a_data.IntValue = newValue;
            }
        }

        public override bool ValidateValue(object a_value, IList<DomainEvent> a_result, bool a_required)
        {
            DomainEvent message = null;

            if (a_value != null && !string.IsNullOrEmpty(a_value.ToString()))
            {
                int valueToCheck;
                // With MinValue 1 and MaxValue 10, "0" gives MinValue, "10" passes, "11" gives
                // MaxValue, and "2.5" or "3000000000" gives IncorrectTypeValue; only the first
                // failure is recorded.
                if (int.TryParse(a_value.ToString(), out valueToCheck))
                {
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

            // The event is added only when a list is passed; the boolean result is returned either
            // way.
            if (a_result != null && message != null)
                a_result.Add(message);

            return message == null;
        }

        /// <summary>
        /// A bound is replaced only when its argument parses as int, so null leaves it as it is and
        /// a bound cannot be removed here.
        /// </summary>
        public override void Update(Object a_min, Object a_max, String a_pattern)
        {
            int newMin;
            if (a_min != null && int.TryParse(a_min.ToString(), out newMin))
                MinValue = newMin;

            int newMax;
            if (a_max != null && int.TryParse(a_max.ToString(), out newMax))
                MaxValue = newMax;
        }

        /// <summary>
        /// Bounds are assigned as given, so null clears them; the three-argument call reaches the
        /// base class's protected setter.
        /// </summary>
        public virtual void SetImportedValues(int a_id, string a_description, string a_typeName, object a_min, object a_max)
        {
            SetImportedValues(a_id, a_description, a_typeName);
            MaxValue = (int?)a_max;
            MinValue = (int?)a_min;
        }
    }
}

/*
 * Text attribute kind stored in the StringValue slot, checked in turn for maximum length, minimum
 * length and a regular-expression pattern, with only the first failure reported. Unlike the other
 * kinds, SetValue writes blank input, so a value that is not required can be cleared.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Attribute.DomainModel.Events;
using DomainModelEvents;

namespace Attribute.DomainModel
{
    public class StringAttributeType : AttributeType
    {
        public virtual Nullable<int> MaxLength { get; protected set; }

        public virtual Nullable<int> MinLength { get; protected set; }

        public virtual string Pattern { get; protected set; }

        public override object ExtractValue(AttributeData a_data)
        {
            // Returns the slot as it is, so an empty string is not turned into null.
            if (a_data != null)
                return a_data.StringValue;

            return null;
        }

        public override void SetValue(object a_value, AttributeData a_data, IList<DomainEvent> a_result, bool a_required)
        {
            // Null input stores null and "" stores "", as long as validation passes.
            if (ValidateValue(a_value, a_result, a_required))
                a_data.StringValue = a_value != null ? a_value.ToString() : null;
        }

        public override bool ValidateValue(object a_value, IList<DomainEvent> a_result, bool a_required)
        {
            DomainEvent message = null;

            if (a_value != null && !string.IsNullOrEmpty(a_value.ToString()))
            {
                var stringToValidate = a_value.ToString();
                if (!String.IsNullOrEmpty(stringToValidate))
                {
                    // With MinLength 2 and MaxLength 5: "a" gives MinLength, "abcdef" gives
                    // MaxLength, and "abc" goes on to the pattern check.
                    if (MaxLength != null)
                        if (stringToValidate.Length > MaxLength.Value)
                            message = DomainEvents.MaxLength;

                    if (message == null && MinLength != null)
                        if (stringToValidate.Length < MinLength.Value)
                            message = DomainEvents.MinLength;

                    // Regex.IsMatch finds a match anywhere in the text, so only a pattern anchored
                    // with ^ and $ constrains the whole value; an invalid pattern makes the Regex
                    // constructor throw.
                    if (message == null && !string.IsNullOrEmpty(Pattern))
                        if (!new Regex(Pattern).IsMatch(stringToValidate))
                            message = DomainEvents.IncorrectFormatValue;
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
        /// Lengths change only when their arguments parse as int, and an empty or null pattern
        /// keeps the current one; Update cannot remove a limit.
        /// </summary>
        public override void Update(Object a_min, Object a_max, String a_pattern)
        {
            int newMin;
            if (a_min != null && int.TryParse(a_min.ToString(), out newMin))
                MinLength = newMin;

            int newMax;
            if (a_max != null && int.TryParse(a_max.ToString(), out newMax))
                MaxLength = newMax;

            if (!string.IsNullOrEmpty(a_pattern))
                Pattern = a_pattern;
        }

        public virtual void SetImportedValues(int a_id, string a_description, string a_typeName, string a_pattern, object a_min, object a_max)
        {
            SetImportedValues(a_id, a_description, a_typeName);
            MaxLength = (int?)a_max;
            MinLength = (int?)a_min;
            Pattern = a_pattern;
        }
    }
}

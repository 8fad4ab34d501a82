/*
 * Boolean attribute kind stored in the BoolValue slot; text input is checked with bool.TryParse,
 * and Update has nothing to configure.
 */
using System;
using System.Collections.Generic;
using Attribute.DomainModel.Events;
using DomainModelEvents;

namespace Attribute.DomainModel
{
    public class BoolAttributeType : AttributeType
    {
        public override object ExtractValue(AttributeData a_data)
        {
            if (a_data != null)
                if (a_data.BoolValue != null)
                    return a_data.BoolValue.Value;

            return null;
        }

        public override void SetValue(object a_value, AttributeData a_data, IList<DomainEvent> a_result, bool a_required)
        {
            // Blank input that passes because it is not required writes nothing, so an existing
            // value cannot be cleared here.
            if (ValidateValue(a_value, a_result, a_required))
            {
                bool newValue;
                if (a_value != null && bool.TryParse(a_value.ToString(), out newValue))
                    a_data.BoolValue = newValue;
            }
        }

        public override bool ValidateValue(object a_value, IList<DomainEvent> a_result, bool a_required)
        {
            DomainEvent message = null;

            if (a_value != null && !string.IsNullOrEmpty(a_value.ToString()))
            {
                bool valueToCheck;
                // bool.TryParse accepts only true or false, ignoring case and surrounding spaces,
                // so "TRUE" passes and "1" or "yes" gives IncorrectTypeValue.
                if (!bool.TryParse(a_value.ToString(), out valueToCheck))
                    message = DomainEvents.IncorrectTypeValue;
            }
            else
            {
                // Null or an empty string counts as no value.
                if (a_required)
                    message = DomainEvents.EmptyValue;
            }

            if (a_result != null && message != null)
                a_result.Add(message);

            return message == null;
        }

        public override void Update(Object a_min, Object a_max, String a_pattern)
        {
        }

        /// <summary>
        /// Public entry for imports, passing a_typeName on as TypeName.
        /// </summary>
        public virtual void SetImportedValues(int a_id, string a_description, string a_typeName)
        {
            base.SetImportedValues(a_id, a_description, a_typeName);
        }
    }
}

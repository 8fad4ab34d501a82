/*
 * Restricts an attribute to one of a fixed list of options, held as a single pipe-separated
 * string, and stores the pick in the ChoiceValue slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Attribute.DomainModel.Events;
using DomainModelEvents;

namespace Attribute.DomainModel
{
    public class ChoiceAttributeType : AttributeType
    {
        public virtual string ChoiceValues { get; protected set; }

        public override object ExtractValue(AttributeData a_data)
        {
            // An empty stored choice reads back as null.
            if (a_data != null)
                if (!string.IsNullOrEmpty(a_data.ChoiceValue))
                    return a_data.ChoiceValue;

            return null;
        }

        /// <summary>
        /// A null input that is not required passes and leaves the old choice in place; an empty
        /// one clears it.
        /// </summary>
        public override void SetValue(object a_value, AttributeData a_data, IList<DomainEvent> a_result, bool a_required)
        {
            if (ValidateValue(a_value, a_result, a_required) && a_value != null)
                a_data.ChoiceValue = a_value.ToString();
        }

        public override bool ValidateValue(object a_value, IList<DomainEvent> a_result, bool a_required)
        {
            DomainEvent message = null;

            if (a_value != null && !string.IsNullOrEmpty(a_value.ToString()))
            {
                // Exact, case-sensitive match against the split list: with ChoiceValues
                // "Red|Green", "Green" passes while "green" and "Gr" fail.
                var choiceValues = ChoiceValues.Split('|');
                if (!choiceValues.Contains(a_value.ToString()))
                    message = DomainEvents.AttributeChoiceDontExist;
            }
            else
            {
                // Null or empty input is valid unless required.
                if (a_required)
                    message = DomainEvents.EmptyValue;
            }

            if (a_result != null && message != null)
                a_result.Add(message);

            return message == null;
        }

        /// <summary>
        /// Only a_pattern is used, as the new pipe-separated option list; min and max are ignored,
        /// and a null pattern keeps the current list.
        /// </summary>
        public override void Update(Object a_min, Object a_max, String a_pattern)
        {
            if (a_pattern != null)
                ChoiceValues = a_pattern;
        }
    }
}

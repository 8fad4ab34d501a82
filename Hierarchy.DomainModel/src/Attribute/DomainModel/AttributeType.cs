/*
 * Base for the value kinds an attribute can hold. Each subclass decides which AttributeData slot
 * ExtractValue and SetValue use, how ValidateValue reports a failure into the event list, and what
 * Update's min, max and pattern mean for it.
 */
using System;
using System.Collections.Generic;
using DomainModelEvents;

namespace Attribute.DomainModel
{
    public abstract class AttributeType
    {
        protected AttributeType()
        { }

        public abstract object ExtractValue(AttributeData a_data);

        public virtual string Description { get; protected set; }
        public abstract void SetValue(object a_value, AttributeData a_data, IList<DomainEvent> a_result, bool a_required);
        public virtual int Id { get; protected set; }

        public virtual string TypeName { get; protected set; }

        public virtual void Update(string a_typeName, string a_description)
        {
            TypeName = a_typeName;
            Description = a_description;
        }

        public abstract bool ValidateValue(object a_value, IList<DomainEvent> a_result, bool a_required);

        public abstract void Update(Object a_min, Object a_max, String a_pattern);

        /// <summary>
        /// Maps a_name onto TypeName; subclasses expose this through their own public overloads.
        /// </summary>
        protected virtual void SetImportedValues(int a_id, string a_description, string a_name)
        {
            Id = a_id;
            Description = a_description;
            TypeName = a_name;
        }
    }
}

/*
 * Describes one attribute of an object type: its name, display order, visibility, whether a value
 * is required, and which AttributeType validates and stores values. The items holding values for
 * this template hang off AttributeItems, which the constructor starts empty so it is not null on
 * new instances.
 */
using System.Collections.Generic;
using DomainModelEvents;
using History;

namespace Attribute.DomainModel
{
    public class AttributeTemplate : IHistoryEntity
    {
        public AttributeTemplate()
        {
            AttributeItems = new List<AttributeItem>();
        }

        public virtual IList<AttributeItem> AttributeItems { get; protected set; }
        public virtual string Description { get; protected set; }
        public virtual int Id { get; protected set; }
        public virtual int Index { get; protected set; }
        public virtual string Name { get; protected set; }
        public virtual AttributeObjectType ObjectType { get; protected set; }
        public virtual bool Required { get; protected set; }
        public virtual AttributeType Type { get; protected set; }
        public virtual bool Visible { get; protected set; }

        public virtual void Show()
        {
            Visible = true;
        }

        public virtual void Hide()
        {
            Visible = false;
        }

        public virtual void SetNotRequired()
        {
            Required = false;
        }

        public virtual void SetRequired()
        {
            Required = true;
        }

        public virtual void UpdateName(string a_name, string a_description)
        {
            Name = a_name;
            Description = a_description;
        }

        public virtual void UpdateIndex(int a_index)
        {
            Index = a_index;
        }

        public virtual void UpdateType(AttributeType a_type)
        {
            Type = a_type;
        }

        public virtual void UpdateObjectType(AttributeObjectType a_objectType)
        {
            ObjectType = a_objectType;
        }

        /// <summary>
        /// Returns false with no Type set, and then adds no event; otherwise the type checks the
        /// value using this template's Required flag, so a blank value fails only when Required is
        /// true.
        /// </summary>
        public virtual bool ValidateValue(object a_value, IList<DomainEvent> a_result)
        {
            return Type != null && Type.ValidateValue(a_value, a_result, Required);
        }

        /// <summary>
        /// Sets only the listed fields; Description, Type and ObjectType keep their current values
        /// and are set through their own methods.
        /// </summary>
        public virtual void SetImportedValues(int a_id, int a_index, string a_name, bool a_visible, bool a_required)
        {
            Id = a_id;
            Index = a_index;
            Name = a_name;
            Visible = a_visible;
            Required = a_required;
        }
    }
}

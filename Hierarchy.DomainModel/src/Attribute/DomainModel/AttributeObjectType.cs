/*
 * Groups the attribute templates defined for one kind of object, identified by the ObjectType
 * Guid. Adding a template stores it once per Id and points the template back at this object type;
 * removing also matches by Id. Items may be null until the first add, so ItemsCount and both
 * methods check for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using History;

namespace Attribute.DomainModel
{
    public class AttributeObjectType : IHistoryEntity
    {
        public virtual string Description { get; protected set; }
        public virtual int Id { get; protected set; }
        public virtual IList<AttributeTemplate> Items { get; protected set; }
        public virtual Guid ObjectType { get; protected set; }
        public virtual string TypeName { get; protected set; }

        public virtual void AddAttribute(AttributeTemplate a_template)
        {
            if (a_template != null)
            {
                if (Items == null)
                {
                    Items = new List<AttributeTemplate>();
                }

                // Templates are matched by Id, not by reference: two unsaved templates that both
                // have Id 0 count as duplicates, so the second is ignored.
                if (Items.Where(o => o.Id == a_template.Id).FirstOrDefault() == null)
                {
                    Items.Add(a_template);
                    // Keeps the back reference in step; RemoveAttribute does not clear it.
                    a_template.UpdateObjectType(this);
                }
            }
        }

        public virtual void RemoveAttribute(AttributeTemplate a_template)
        {
            if (a_template != null && Items != null)
            {
                // Removes the stored instance with the same Id, which need not be the object
                // passed in.
                var attributeItem = Items.Where(o => o.Id == a_template.Id).FirstOrDefault();
                if (attributeItem != null)
                {
                    Items.Remove(attributeItem);
                }
            }
        }

        public virtual int ItemsCount
        {
            get
            {

                if (Items != null)
                {
                    return Items.Count;
                }
                return 0;
            }
        }

        public virtual void UpdateObjectInfo(string a_typeName, string a_description, Guid a_objectType)
        {
            TypeName = a_typeName;
            Description = a_description;
            ObjectType = a_objectType;
        }

        public virtual void SetImportedValues(int a_id, string a_description, Guid a_objectType, string a_typeName)
        {
            Id = a_id;
            Description = a_description;
            ObjectType = a_objectType;
            TypeName = a_typeName;
        }
    }
}

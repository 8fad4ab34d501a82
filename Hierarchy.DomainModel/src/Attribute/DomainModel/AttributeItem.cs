/*
 * Binds one object's attribute value to its template; reads, writes and checks all go through the
 * template's type, which picks the slot in AttributeData and applies the template's required flag.
 */
using System.Collections.Generic;
using DomainModelEvents;
using History;

namespace Attribute.DomainModel
{
    public class AttributeItem : IHistoryEntity
    {
        public virtual AttributeData Data { get; protected set; }
        public virtual int Id { get; protected set; }
        public virtual string ObjectId { get; protected set; }
        public virtual AttributeTemplate Template { get; protected set; }

        /// <summary>
        /// Null when the template or its type is unset, as well as when the slot holds nothing.
        /// </summary>
        public virtual object GetValue => Template?.Type?.ExtractValue(Data);

        /// <summary>
        /// Does nothing without a template and type; rejected input leaves Data untouched and, when
        /// a_result is given, adds the reason to it.
        /// </summary>
        public virtual void SetValue(object a_value, IList<DomainEvent> a_result = null)
        {
            if (Template != null && Template.Type != null)
                Template.Type.SetValue(a_value, Data, a_result, Template.Required);
        }

        public virtual bool ValidateValue(object a_value, IList<DomainEvent> a_result)
        {
            return Template != null && Template.ValidateValue(a_value, a_result);
        }

        public virtual void UpdateItemInfo(string a_objectId, AttributeTemplate a_template, AttributeData a_data)
        {
            ObjectId = a_objectId;
            Template = a_template;
            Data = a_data;
        }

        public virtual void SetImportedValues(int a_id, string a_objectId)
        {
            Id = a_id;
            ObjectId = a_objectId;
        }
    }
}

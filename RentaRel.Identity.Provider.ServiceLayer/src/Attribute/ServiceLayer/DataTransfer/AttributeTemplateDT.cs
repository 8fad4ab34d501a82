/*
 * Builds a transfer copy of an attribute template, with nested copies of its object type and
 * attribute type and, optionally, a default item. Setters are protected, so values come from the
 * constructors. Only Name, Description, Id, Required, Type and Item are data members, so Visible,
 * Index and ObjectType are left out of the data contract.
 */
using System.Runtime.Serialization;
using Attribute.DomainModel;

namespace Attribute.ServiceLayer.DataTransfer
{    
    [DataContract]
    public class AttributeTemplateDT
    {        
        public bool Visible { get; protected set; }

        [DataMember]
        public string Name { get; protected set; }

        [DataMember]
        public string Description { get; protected set; }

        [DataMember]
        public int Id { get; protected set; }

        public int Index { get; protected set; }

        public AttributeObjectTypeDT ObjectType { get; protected set; }

        [DataMember]
        public bool Required { get; protected set; }

        [DataMember]
        public AttributeTypeDT Type { get; protected set; }        

        [DataMember]
        public AttributeItemDT Item { get; protected set; }

        public AttributeTemplateDT(AttributeTemplate a_template)
        {            
            // A null template leaves every property at its default, with Type and ObjectType null.
            if (a_template != null)
            {
                this.ObjectType = new AttributeObjectTypeDT(a_template.ObjectType);
                this.Visible = a_template.Visible;
                this.Required = a_template.Required;
                this.Description = a_template.Description;
                this.Index = a_template.Index;
                this.Id = a_template.Id;
                this.Name = a_template.Name;
                this.Type = new AttributeTypeDT(a_template.Type);
            }
        }

        /// <summary>
        /// Chains to the one-argument constructor first, so the template fields are set before the
        /// item copy receives this instance. A null default leaves Item null.
        /// </summary>
        public AttributeTemplateDT(AttributeTemplate a_template, AttributeItem a_default) : this(a_template)
        {
            if (a_default != null)
            {
                this.Item = new AttributeItemDT(a_default, this);
            }
        }
    }
}

/*
 * Turns a domain AttributeItem into a transfer object. Only the string Value carries DataMember,
 * so it is the only property written by data-contract serialization. The second constructor also
 * attaches a template transfer object that was built beforehand.
 */
using System.Runtime.Serialization;
using Attribute.DomainModel;

namespace Attribute.ServiceLayer.DataTransfer
{
  [DataContract]
  public class AttributeItemDT
  {
      public int Id { get; protected set; }
      public string ObjectId { get; protected set; }
      public AttributeTemplateDT Template { get; protected set; }
      [DataMember]
      public string Value { get; protected set; } // string ,ale nie musi bo chcemy na string parsować

      public AttributeItemDT(AttributeItem a_item)
      {
          if (a_item != null)
          {
              Id = a_item.Id;
              ObjectId = a_item.ObjectId;
              // A null value leaves Value null. Otherwise the value's ToString text is kept, so
              // for example a stored 5 becomes "5".
              if (a_item.GetValue != null)
              {
                  Value = a_item.GetValue.ToString();
              }
          }
      }

      public AttributeItemDT(AttributeItem a_item,AttributeTemplateDT a_template)
          : this(a_item)
      {
          Template = a_template;
      }
  }
}

/*
 * Copies the description, id, object-type Guid and type name of an AttributeObjectType into
 * settable properties; a null source leaves all four at their defaults.
 */
using System;
using Attribute.DomainModel;

namespace Attribute.ServiceLayer.DataTransfer
{
  public class AttributeObjectTypeDT
  {
    public string Description { get; set; }

    public int Id { get; set; }

    public Guid ObjectType { get; set; }

    public string TypeName { get; set; }

    public AttributeObjectTypeDT(AttributeObjectType a_objectType)
    {
      if (a_objectType != null)
      {
        Description = a_objectType.Description;
        Id = a_objectType.Id;
        ObjectType = a_objectType.ObjectType;
        TypeName = a_objectType.TypeName;
      }
    }



  }
}

/*
 * Contract for attribute editing controls that are bound to an object type and id and that
 * validate, save, remove and initialize attributes.
 */
using System;

namespace RentaRel.Identity.Provider.WebControls.Attribute.AttributeConfiguration
{
    public interface IAttributeControl
    {
        Guid ObjectType { get; set; }
        int ObjectId { get; set; }
        bool IsSaveButtonVisible { get; set; }
        bool Save();
        bool Validation();

        void RemoveAttributes();

        void Initialize();
    }
}

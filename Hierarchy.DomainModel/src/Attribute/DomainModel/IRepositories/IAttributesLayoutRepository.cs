/*
 * Declares fetching the attributes layout for one object type, keyed by Guid.
 */
using System;

namespace Attribute.DomainModel.IRepositories
{
    public interface IAttributesLayoutRepository
    {
        AttributesLayout GetAttributesLayout(Guid a_objectType);
    }
}

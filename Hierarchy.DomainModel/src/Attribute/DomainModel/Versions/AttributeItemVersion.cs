/*
 * Adds no members; gives attribute item versions their own VersionObject type.
 */
using History.DomainModel;

namespace Attribute.DomainModel.Versions
{
    public class AttributeItemVersion : VersionObject
    {
    }
}

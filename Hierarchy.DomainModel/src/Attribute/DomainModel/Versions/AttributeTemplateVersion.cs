/*
 * Adds no members; gives attribute template versions their own VersionObject type.
 */
using History.DomainModel;

namespace Attribute.DomainModel.Versions
{
    public class AttributeTemplateVersion : VersionObject
    {
    }
}

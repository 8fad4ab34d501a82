using System;
using Attribute.DomainModel.IRepositories;

namespace Attribute.DomainModel.Versions.Repositories
{
    public partial class AttributesLayoutMockRepository : IAttributesLayoutRepository
    {
    }
}

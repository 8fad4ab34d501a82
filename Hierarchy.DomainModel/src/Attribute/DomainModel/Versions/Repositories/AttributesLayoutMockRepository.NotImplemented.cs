using System;

namespace Attribute.DomainModel.Versions.Repositories
{
    /// <summary>
    /// Placeholder half: like the account mock repositories, every member throws NotImplementedException,
    /// so it only satisfies the interface type.
    /// </summary>
    public partial class AttributesLayoutMockRepository
    {
        public AttributesLayout GetAttributesLayout(Guid a_objectType)
        {
            throw new NotImplementedException();
        }
    }
}

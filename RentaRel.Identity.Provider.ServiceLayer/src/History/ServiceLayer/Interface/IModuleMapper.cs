/*
 * Declares a mapping from a runtime Type to a new VersionObject instance.
 */
using System;
using History.DomainModel;

namespace History.ServiceLayer.Interface
{
    public interface IModuleMapper
    {

        VersionObject GetNewObject(Type a_type);
    }
}

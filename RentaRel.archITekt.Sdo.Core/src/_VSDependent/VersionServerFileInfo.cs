/*
 * Adapts a version store entry to IFileInfo by forwarding each property to the wrapped
 * VersionInfo. StorageId casts the Id to Guid and returns it boxed. RoleProvider is a public
 * static field shared by all instances and set from outside this class.
 */
using System;
using System.IO;
using RentaRel.VersionServer;
using RentaRel.VersionServer.Integration;
using RentaRel.archITekt.Sdo.Core.Services;

namespace RentaRel.archITekt.Sdo.Core._VSDependent;

public class VersionServerFileInfo : IFileInfo
{
    public static Lazy<IVersionServerUserRoleProvider> RoleProvider;

    private readonly VersionInfo _versionInfo;

    public string Path => _versionInfo.Path;

    public string Name => _versionInfo.Name;

    public string FullName => _versionInfo.FullName;

    public string Type => _versionInfo.Type;

    public object StorageId => (Guid)_versionInfo.Id;

    public string CreatorId => _versionInfo.CreatorId;

    public string ModifierId => _versionInfo.ModifierId;

    public VersionServerFileInfo(VersionInfo versionInfo)
    {
        _versionInfo = versionInfo;
    }
}

using System;
using System.IO;
using System.Text;
using RentaRel.Framework;
using RentaRel.VersionServer;
using VTS2.Profiles.VersionServer.Common;

namespace RentaRel.BusinessPlatform.TransformationServicesPlugin.Web;

/// <summary>
/// Opens version server paths of VTS2 packages with the content of the platform's version server.
/// </summary>
public class VtsVersionServer : VtsVersionServerBase
{
    protected override Stream Open(Guid a_versionId)
    {
        var content = ObjectBuilder.GetInstance<IVersionServerContent>().GetValidContent<string>(a_versionId);
        return content == null ? null : new MemoryStream(Encoding.UTF8.GetBytes(content));
    }
}

/*
 * Start-page mappings pair a start page with one condition, either a role name or a right's
 * version id. IsValid requires the start page and the subclass's condition, and ToString gives a
 * display label that falls back to Lang.Menu.Brak when the condition is empty.
 */
using System.Xml.Serialization;
using RentaRel.Framework;
using RentaRel.VersionServer;
using RentaRel.VersionServer.Exceptions;
using RentaRel.BusinessPlatform.Menu.Contracts;
using Lang = RentaRel.BusinessPlatform.Menu.Resources.Lang;


namespace RentaRel.BusinessPlatform.Menu
{
    public abstract class StartPageMapping
    {
        public IUrlData StartPage { get; set; }

        public virtual bool IsValid()
        {
            return StartPage != null;
        }
    }

    public sealed class RoleStartPageMapping : StartPageMapping
    {
        public string Role { get; set; }

        /// <summary>
        /// A mapping with a start page but a null or empty role is invalid.
        /// </summary>
        public override bool IsValid()
        {
            return base.IsValid() && !string.IsNullOrEmpty(Role);
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Role) ? Lang.Menu.Brak : $"{Lang.Menu.Rola}: {Role}";
        }
    }

    public sealed class RightStartPageMapping : StartPageMapping
    {
        public VersionId RightVersionId { get; set; }

        public override bool IsValid()
        {
            return base.IsValid() && !VersionId.IsNullOrEmpty(RightVersionId);
        }

        public override string ToString()
        {
            if (VersionId.IsNullOrEmpty(RightVersionId))
                return Lang.Menu.Brak;

            // The label is the version's full path from the version server; if that version no
            // longer exists, the exception's detailed message is shown instead of throwing.
            IVersionServerService versionServerService = ObjectBuilder.GetInstance<IVersionServerService>();

            try
            {
                return versionServerService.GetVersionFullPath(RightVersionId.Id);
            }
            catch (VersionNotExistsException exception)
            {
                return exception.GetDetailedMessage(versionServerService);
            }
        }
    }
}

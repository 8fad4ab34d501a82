/*
 * Names the UserCollector element with its container and mode attributes, plus the value constants
 * defined for them: SESSION for container, TRANSPARENT and ANALYZE-USER for mode.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.Consts.UserCollector
{

	internal class Section
	{
		public const string NAME = "UserCollector";
		public const string CONTAINER_ATTRIBUTE = "container";
		public const string MODE_ATTRIBUTE = "mode";
		private Section() { }
	}

	public sealed class Container
	{
		public const string SESSION = "SESSION";
		private Container() { }
	}

	public sealed class Mode
	{
		public const string TRANSPARENT = "TRANSPARENT";
		public const string ANALYZE_USER = "ANALYZE-USER";
		private Mode() { }
	}
}

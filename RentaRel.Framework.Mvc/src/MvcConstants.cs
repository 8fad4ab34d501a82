/*
 * Holds the route key string "Default" as one shared constant.
 */
namespace RentaRel.Framework.Mvc
{
	public static class MvcConstants
	{
		public const string DefaultRouteKey = "Default";
	}
}

/*
 * Holds a PropertyInfo for ClientID and six FastInvokeHandler values, named after rendering and
 * lifecycle steps, as settable properties with no logic of their own.
 */
using System.Reflection;

namespace RentaRel.BusinessPlatform.Common.Web.Utility
{
	public class InstanceReflectionInfo
	{
		public PropertyInfo ClientID { get; set; }

		public FastInvokeHandler RenderBeginTagInvoker { get; set; }

		public FastInvokeHandler RenderEndTagInvoker { get; set; }

		public FastInvokeHandler InitInvoker { get; set; }

		public FastInvokeHandler ProcessPageRequestInvoker { get; set; }

		public FastInvokeHandler LoadInvoker { get; set; }

		public FastInvokeHandler RenderInvoker { get; set; }
	}
}

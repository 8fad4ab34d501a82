using System;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
	/// <summary>
	/// Czy kolekcja jest przecinkowa. Stosowane w web service
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false)]
	public sealed class XmlCommaArrayAttribute:Attribute
	{
		/// <summary>
		/// Nazwa elementu
		/// </summary>
		public string ElementName { get; set; }
		/// <summary>
		/// Kolejność serializacji właściwości
		/// </summary>
		public int Order { get; set; }
	}
}

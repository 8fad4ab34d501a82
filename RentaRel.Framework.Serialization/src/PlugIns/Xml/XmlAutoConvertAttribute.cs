using System;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
	/// <summary>
	/// Resoves problem with conversion complex type to string used by serializators based on XmlAttributes (e.g. XmlElementAttribute)
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = true)]
	public sealed class XmlAutoConvertAttribute : Attribute
	{
		/// <summary>
		/// AllowMultiple lets one member list several types to convert.
		/// </summary>
		public XmlAutoConvertAttribute(Type a_type)
		{
			Type = a_type;
		}
		
		public Type Type { get; private set; }
	}
}

/*
 * Defines a marker member for the step of reading an element's start tag. It wraps the
 * StartElementInfo type, reports no attributes, no declaring type and MemberTypes.Custom, and has
 * a fixed name, so every instance is alike and can be recognised by
 * ReadStartElementSerializationProviderCT.
 */
using System;
using System.Reflection;

using RentaRel.Framework.Serialization.Common;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
	abstract class StartElementInfo
	{
		static public MemberInfo GetMemberInfo
		{
			get { return typeof(StartElementInfo); }
		}
	}

	public class MemberInfoReadStartElement: MemberInfoWrapper
	{
		public MemberInfoReadStartElement()
		: base(StartElementInfo.GetMemberInfo)
		{ }

		public override object[] GetCustomAttributes(bool a_inherit)
		{
			return new object[] {};
		}

		public override object[] GetCustomAttributes(Type a_attributeType, bool a_inherit)
		{
			return new object[] {};
		}

		public override bool IsDefined(Type a_attributeType, bool a_inherit)
		{
			return false;
		}

		public override Type DeclaringType
		{
			get
			{
				return null;
			}
		}

		public override MemberTypes MemberType
		{
			get
			{
				return MemberTypes.Custom;
			}
		}

		public override string UniqueName
		{
			get
			{
				return this.Name;
			}
		}

		public override string Name
		{
			get
			{
				return "6AEA949F-3156-4e52-BE2B-95669DDFE0E3";
			}
		}

		public override int GetHashCode()
		{
			return Name.GetHashCode();
		}
		
		/// <summary>
		/// Equality depends only on the type, which matches the constant-name hash, so any two
		/// instances can stand in for each other as keys.
		/// </summary>
		public override bool Equals(object a_obj)
		{
			return a_obj is MemberInfoReadStartElement;
		}	
	}
}

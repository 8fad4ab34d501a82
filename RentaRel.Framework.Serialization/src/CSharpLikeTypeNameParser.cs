/*
 * Parses and prints a type-name notation of the form assembly:Type(Arg, Arg)[], where generic
 * arguments sit in parentheses and entries in XmlSerializersConfiguration.TypeShortcuts may stand
 * for an assembly and type pair. The parse walks the string with one shared position, recursing
 * once per generic argument, and yields null when the text is malformed or not fully consumed.
 * PrintTypeName renders the parsed tree in reflection style, so
 * mscorlib:System.Collections.Generic.List(mscorlib:System.Int32) becomes
 * System.Collections.Generic.List`1[[System.Int32, mscorlib]], mscorlib. GetFriendlyName goes the
 * other way, from a Type to the colon notation, using the same shortcut table through
 * MakeTypeName.
 */
namespace RentaRel.Framework.Serialization
{
	using System;
	using System.Collections.Generic;

	internal sealed class CSharpLikeTypeNameParser
	{
		public string TypeName = "";
		public string AsseblyName = "";

		public string Array = "";
		public List<CSharpLikeTypeNameParser> TypeParams = new List<CSharpLikeTypeNameParser>();

		public string PrintTypeName()
		{
			if (TypeParams.Count == 0) return TypeName + Array + PrintAssemblyName();
			var ret = TypeName + "`" + TypeParams.Count.ToString() + "[";
			foreach (var typeParam in TypeParams)
				ret += "[" + typeParam.PrintTypeName() + "], ";
			// TypeParams is non-empty here, so the string ends with the separator ", " after the
			// last argument, which this drops.
			ret = ret.Substring(0, ret.Length - 2);
			ret += "]" + Array + PrintAssemblyName();
			return ret;
		}

		private string PrintAssemblyName()
		{
			if (AsseblyName != "")
				return ", " + AsseblyName;
			return "";
		}

		public static CSharpLikeTypeNameParser ParseTypeName(string typeName)
		{
			if (typeName == null) throw new ArgumentNullException("typeName");

			if (typeName.Contains(", Culture=")) return null;  // old Format. not supported. no need to ignore the error

			var pos = 0;

			var ret = ParseTypeName(typeName, ref pos);

			if (typeName.Length != pos) return null;  // not all consumed

			return ret;
		}

		private static CSharpLikeTypeNameParser ParseTypeName(string typeName, ref int pos)
		{
			var ret = new CSharpLikeTypeNameParser();

			// The name stops at the first ':', '(', ')', ',' or '['; a following ':' makes it the
			// assembly, otherwise it is looked up as a shortcut and kept whole if none matches.
			var name = ReadName(typeName, ref pos);
			if ((typeName.Length > pos) && (typeName[pos] == ':'))
			{
				pos++;
				ret.AsseblyName = name;
				ret.TypeName = ReadName(typeName, ref pos);
			}
			else
				ParseTypeName(name, out ret.AsseblyName, out ret.TypeName);

			if (ret.TypeName == null) return null;

			if (typeName.Length <= pos) return ret;

			// Arguments are separated by ',' plus at most one space; reaching the end inside the
			// list means no closing ')', so the whole parse fails.
			if (typeName[pos] == '(')
			{
				pos++;
				for (; ; )
				{
					var param = ParseTypeName(typeName, ref pos);
					if (param == null) return null;
					ret.TypeParams.Add(param);


					if (typeName.Length <= pos) return null;

					if (typeName[pos] != ',') break;
					pos++;
					if (typeName.Length <= pos) return null;
					if (typeName[pos] == ' ')
						pos++;
				}

				if (typeName.Length <= pos) return null;

				// Only a ')' is consumed here; any other character stays for the array check below
				// or for the caller.
				if (typeName[pos] == ')')
					pos++;
			}

			if (typeName.Length <= pos) return ret;

			if (typeName[pos] == '[')
			{
				// Takes '[' and ']' characters, and ',' only after an open '[', as the array suffix;
				// they are not checked for balance.
				var inBrackets = false;
				for (var ch = typeName[pos]; (ch == '[') || (ch == ']') || ((ch == ',') && inBrackets); ch = typeName[pos])
				{
					ret.Array += ch.ToString();
					inBrackets = ch != ']';
					pos++;

					if (typeName.Length <= pos) return ret;
				}
			}

			return ret;
		}

		private static string ReadName(string str, ref int pos)
		{
			var ret = "";

			if (str.Length <= pos) return ret;
			for (var ch = str[pos]; (ch != ':') && (ch != '(') && (ch != ')') && (ch != ',') && (ch != '['); ch = str[pos])
			{
				ret += ch.ToString();
				pos++;
				if (str.Length <= pos) return ret;
			}
			return ret;
		}

		public static string GetFriendlyName(Type type)
		{
			if (type.IsArray)
				return GetFriendlyName(type.GetElementType()) + "[" + new string(',', type.GetArrayRank() - 1) + "]";
			var n = type.IsGenericType ? type.FullName.Substring(0, type.FullName.IndexOf('`')) : type.FullName;

			if (!type.IsGenericType)
				return MakeTypeName(type.Assembly.GetName().Name, n);

			n = MakeTypeName(type.Assembly.GetName().Name, n);
			n += "(";
			var args = type.GetGenericArguments();
			for (var i = 0; i < args.Length; i++)
			{
				var typeParamName = GetFriendlyName(args[i]);
				n += (i == 0 ? typeParamName : ", " + typeParamName);
			}
			n += ")";

			return n;
		}

		/// <summary>
		/// The first shortcut matching both assembly and type wins; otherwise the result is
		/// assembly:type.
		/// </summary>
		internal static string MakeTypeName(string assemblyName, string typeName)
		{
			foreach (var def in XmlSerializersConfiguration.TypeShortcuts)
			{
				if ((def.AssemblyName == assemblyName) && (def.TypeName == typeName)) return def.TypeShortcut;
			}
			return assemblyName + ":" + typeName;
		}

		internal static void ParseTypeName(string inputTypeName, out string assemblyName, out string typeName)
		{
			assemblyName = "";
			typeName = inputTypeName;

			foreach (var def in XmlSerializersConfiguration.TypeShortcuts)
			{
				if (def.TypeShortcut == inputTypeName)
				{
					assemblyName = def.AssemblyName;
					typeName = def.TypeName;
					return;
				}
			}
		}
	}
}

using System;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis.CSharp;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode
{
	/// <summary>
	/// Names used in generated and user code: C# identifiers from schema names, proxy class names
	/// for records, field names for properties, and the schema path a namespace stands for.
	/// </summary>
	internal static class Naming
	{
		/// <summary>
		/// Proxy classes named after the record path, e.g. \Orders\Lines gives Record_Orders_Lines
		/// and the root gives Record_Root.
		/// </summary>
		public static readonly Func<RecordSpec, string> DefaultNaming = i => "Record_" + PathPart(i);

		/// <summary>
		/// Proxy class names of one SDO file, prefixed with its class name so two files never share
		/// a proxy class.
		/// </summary>
		public static Func<RecordSpec, string> ClassNamingFor(string dataSpace, string className)
		{
			var prefix = CSharpIdentifier(className);
			return i => prefix + "_" + PathPart(i);
		}

		/// <summary>
		/// The design-time proxy class name of the input record of a file.
		/// </summary>
		public static string ClassNameFor(string className, string dataSpace, SchemaPath inputPath)
		{
			var names = inputPath.NamesPath.Count == 0 ? new[] { "Root" } : inputPath.NamesPath.Select(CSharpIdentifier);
			return CSharpIdentifier(className) + "_Input_" + string.Join("_", names);
		}

		/// <summary>
		/// A valid C# identifier for a name: characters that cannot stand in one become '_', a name
		/// starting with a digit gets a leading '_', and a keyword gets '@'.
		/// </summary>
		public static string CSharpIdentifier(this string name)
		{
			if (string.IsNullOrEmpty(name)) return "_";
			var sb = new StringBuilder(name.Length + 1);
			foreach (var c in name)
			{
				sb.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
			}
			if (char.IsDigit(sb[0])) sb.Insert(0, '_');
			var result = sb.ToString();
			return SyntaxFacts.GetKeywordKind(result) != SyntaxKind.None ? "@" + result : result;
		}

		/// <summary>
		/// The private field backing a property, e.g. Total gives _total.
		/// </summary>
		public static string FieldForName(string name)
		{
			var identifier = CSharpIdentifier(name).TrimStart('@');
			return "_" + char.ToLowerInvariant(identifier[0]) + identifier.Substring(1);
		}

		/// <summary>
		/// The schema path a namespace built by CSharpSdoFileInfo stands for: the first part is the
		/// data space, the rest the record names, e.g. Demo.Agregaty gives \Agregaty.
		/// </summary>
		public static SchemaPath DataPathFromNamespace(string ns)
		{
			var parts = (ns ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(i => i.TrimStart('@')).ToArray();
			return new SchemaPath(parts, null, true, true);
		}

		private static string PathPart(RecordSpec record)
		{
			var names = record.PathFromRoot().NamesPath;
			return names.Count == 0 ? "Root" : string.Join("_", names.Select(CSharpIdentifier).Select(i => i.TrimStart('@')));
		}
	}
}

/*
 * Parses generated C# into a Roslyn syntax tree. With EmitSource, the text is also written as
 * UTF-8 to a uniquely named temporary file, and the tree carries that path.
 */
using System;
using System.IO;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode
{
	internal static class CSharp
	{
		public static SyntaxTree Parse(string text, CSharpOptions options, string fileName)
		{
			if (options != CSharpOptions.EmitSource)
			{
				return CSharpSyntaxTree.ParseText(text);
			}

			// Generate a temporary file name
			string file = Path.Combine(Path.GetTempPath(), $"sdo-{fileName}-{Guid.NewGuid()}.cs");

			File.WriteAllText(file, text, System.Text.Encoding.UTF8);
			return CSharpSyntaxTree.ParseText(text, path: file, encoding: System.Text.Encoding.UTF8);
		}
	}
}

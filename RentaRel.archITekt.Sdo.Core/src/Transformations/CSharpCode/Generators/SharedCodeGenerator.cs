/*
 * Produces a source file that holds only a namespace containing the lines of
 * CodeParts.DependsOnAttribute and CodeParts.CanBeNullAttribute, using the same using directives
 * as the generated partial classes.
 */
using System;
using System.Text;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Generators
{
	static class SharedCodeGenerator
	{
		public static String CreateSource(String targetNamespace)
		{
			var builder = new StringBuilder();
			var writer = new CsWriter(builder, "\t")
				.Using("System")
				.Using("System.Collections.Generic")
				.Using("RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode")
				.Using("RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Internals")
				.Using("VTS2.Base.Data")
				.NewLine()
				.BeginNamespace(targetNamespace)
				.ImportLines(CodeParts.DependsOnAttribute)
				.NewLine()
				.ImportLines(CodeParts.CanBeNullAttribute)
				.NewLine();

			writer.EndNamespace();

			return builder.ToString();
		}
	}
}

/*
 * Pairs a SchemaPath with its string form, computed once through ToString(true). A null path is
 * rejected.
 */
using System;
using RentaRel.archITekt.Sdo.Api.DataSpaces;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.External
{
	public class SdoSchemaPath : ISdoSchemaPath
	{
		public string Path { get; }

		public SchemaPath SchemaPath { get; }

		public SdoSchemaPath(SchemaPath path)
		{
			SchemaPath = path ?? throw new ArgumentNullException(nameof(path));
			Path = path.ToString(true);
		}
	}
}

/*
 * Presents a FieldSpec through ISdoSchemaField, reading each property from the wrapped spec on
 * every access. IsInternal comes from IsErrorBso, and a null spec is rejected.
 */
using System;
using RentaRel.archITekt.Sdo.Api.DataSpaces;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.External
{
	public class SdoSchemaField : ISdoSchemaField
	{
		private readonly FieldSpec _field;

		public string Name => _field.FieldName;
		public bool Mandatory => _field.Mandatory;
		public int Idx => _field.Idx;

		public ISdoSchemaPath PathFromRoot()
		{
			return new SdoSchemaPath(_field.PathFromRoot());
		}

		public Type FieldType => _field.Type.DotNetType;
		public bool IsInternal => _field.IsErrorBso;

		public SdoSchemaField(FieldSpec field)
		{
			_field = field ?? throw new ArgumentNullException(nameof(field));
		}
	}
}

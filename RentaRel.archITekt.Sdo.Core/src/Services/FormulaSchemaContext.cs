/*
 * Extra schema for formula editing plus a field filter that by default accepts every field.
 */
using System;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Services
{
    public class FormulaSchemaContext
    {
        public RecordSpec AdditionalSchema { get; set; }
        public Func<FieldSpec, bool> FieldsFilter { get; set; } = i => true;
    }
}

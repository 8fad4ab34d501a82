/*
 * Declares the contract for emitting pieces of a generated class from record specifications, with
 * each method writing through a shared CodeWriteContext.
 */
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Generators
{
	internal interface IPartialWriter
	{
		void WriteCtor(string className, RecordSpec input, RecordSpec output, CodeWriteContext context);
		void WriteInternals(RecordSpec input, RecordSpec output, CodeWriteContext context);

		void WriteParent(RecordSpec record, CodeWriteContext context);
		void WriteProperty(RecordSpec record, CodeWriteContext context);
		/// <summary>
		/// Overload for a single field, alongside the record-level overload above.
		/// </summary>
		void WriteProperty(FieldSpec field, CodeWriteContext context);
		void WriteInput(RecordSpec input, CodeWriteContext context);
	}
}

/*
 * Declares proxy field access levels and the writer contract for emitting proxy code over records
 * and fields through a CodeWriteContext.
 */
using System.Collections.Generic;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Generators
{
	internal enum ProxyFieldAccessType
	{
		Default,
		NotAccessible,
		/// <summary>
		/// ReadOnly and Public alias Default, and Private aliases NotAccessible, so only two
		/// distinct values exist and aliases cannot be told apart at runtime.
		/// </summary>
		ReadOnly = Default,
		Public = Default,
		Private = NotAccessible
	}

	internal interface IProxyWriter
	{
		void WriteInternals(RecordSpec record, CodeWriteContext context, bool includeParent);
		void WriteCtor(RecordSpec record, ProxyFieldAccessType access, CodeWriteContext context, bool includeParent);
		void WriteParent(RecordSpec record, CodeWriteContext context);
		void WriteProperty(FieldSpec field, ProxyFieldAccessType accessType, IEnumerable<string> accessors, CodeWriteContext context);
		void WriteProperty(RecordSpec record, ProxyFieldAccessType accessType, CodeWriteContext context);
	}
}

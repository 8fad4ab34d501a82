/*
 * Declares an SDO contract that exposes its model name, and a descriptor that creates SDOs from
 * input and output records.
 */
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Internals
{
	public interface ICSharpSdo
	{
		string ModelName { get; }
	}

	public interface ICSharpSdoDescriptor
	{
		ICSharpSdo CreateSdo(DataRecord input, DataRecord output);
		System.Func<ICSharpSdo, object> AggregateInvoker(string aggregate);
	}
}

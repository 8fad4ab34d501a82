/*
 * Lists the three purposes a compiled schema can be built for.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Generators;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode
{
	internal enum CompiledSchemaUsage
	{
		Analysis,
		RuntimeExecution,
		DesignTime,
	}
}

/*
 * Compiles generated syntax trees in memory into a library that references the default assemblies
 * plus the assemblies that define DataRecord and CSharpAggregateLoader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using RentaRel.archITekt.Sdo.Api;
using DataRecord = VTS2.Base.Data.DataRecord;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode
{
    internal static class Roslyn
    {
        private static readonly MetadataReference Vts2BaseReference =
            MetadataReference.CreateFromFile(typeof(DataRecord).Assembly.Location);

        private static readonly MetadataReference SdoReference =
            MetadataReference.CreateFromFile(typeof(CSharpAggregateLoader).Assembly.Location);

        /// <summary>
        /// Static initializers run in textual order, so this must stay below the two references it
        /// uses or the array would hold nulls.
        /// </summary>
        private static readonly MetadataReference[] References =
            RentaRel.archITekt.Core.CSharpCode.Impl.RoslynCompiler.DefaultReferences
                .Concat(new[] { Vts2BaseReference, SdoReference })
                .ToArray();

        public static CSharpCompilation CreateCompilation(IEnumerable<SyntaxTree> code, OptimizationLevel optimizationLevel)
        {
            // A fresh GUID name keeps each compilation's assembly name distinct.
            return CSharpCompilation.Create(
                Guid.NewGuid().ToString(),
                code,
                references: References,
                options: new CSharpCompilationOptions(
                    OutputKind.DynamicallyLinkedLibrary,
                    optimizationLevel: optimizationLevel,
                    allowUnsafe: false));
        }
    }
}

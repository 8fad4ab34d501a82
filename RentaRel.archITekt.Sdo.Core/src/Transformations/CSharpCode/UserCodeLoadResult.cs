/*
 * Carries the input and the result of loading user code. UserCodeInput holds the source, target
 * namespace and class, options, and code already generated. UserCodeLoadResult returns errors, the
 * analysed aggregates, and the assembly and PDB as memory streams.
 */
using System.Collections.Generic;
using System.IO;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode
{
  internal class UserCodeInput
  {
    public string UserCode { get; set; }
    public string Namespace { set; get; }
    public string ClassName { set; get; }
    public CSharpOptions CSharpOptions { get; set; }
    /// <summary>
    /// Both generated collections default to empty arrays, so consumers can enumerate them without
    /// null checks.
    /// </summary>
    public IReadOnlyCollection<string> GeneratedCode { get; set; } = new string[] {};
    public IReadOnlyCollection<Microsoft.CodeAnalysis.SyntaxTree> GeneratedSyntax { get; set; } = new Microsoft.CodeAnalysis.SyntaxTree[] { };
  }

  internal class UserCodeLoadResult
  {
    public IReadOnlyCollection<string> Errors { get; set; }
    public IReadOnlyCollection<CSharpAggregateInfo> Aggregates { get; set; }
    public MemoryStream Assembly { get; set; }
    public MemoryStream Pdb { get; set; }
  }
}

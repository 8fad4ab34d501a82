/*
 * Bundles the inputs for analysing one class: candidate properties, a Roslyn semantic model, class
 * and namespace names, and a summary lookup.
 */
using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode
{
  class CSharpAnalysisInput
  {
    public IReadOnlyCollection<CSharpPropertyInfo> Candidates { get; set; }
    public SemanticModel Model { get; set; }

    public string ClassName { get; set; }
    /// <summary>
    /// The default lookup returns null for every input, so callers that set no loader get no
    /// summaries.
    /// </summary>
    public Func<string, string> SummaryLoader { get; set; } = _ => null;
    public string Namespace { get; set; }
  }
}

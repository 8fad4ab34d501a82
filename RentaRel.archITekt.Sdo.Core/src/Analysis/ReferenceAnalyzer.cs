/*
 * Types for analysing a formula against a data space schema. SchemaProvidingAnalyzer looks up the
 * named space, loads its schema into an AnalysisInput and hands that to an IAnalyzer, whose
 * AnalysisResult carries the canonical form, dependencies, arguments, output type and errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VTS2.Base.Data;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.DataSpaces;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
  public class AnalysisInput
  {
    public string Formula { get; set; }
    public SchemaSpec Schema { get; set; }
    public string? RootPath{ get; set; }
    public FieldSpec ThisContext { get; set; }
    public IReadOnlyCollection<TemplatedItem> TemplatedFields { get; set; } = Array.Empty<TemplatedItem>();

    public IExpressionGroupProvider? ExpressionProvider { get; set; }
  }

  public class AnalysisResult
  {
    public string CanonicalForm { get; }
    public IReadOnlyList<string> Dependencies { get; }
    public IReadOnlyList<string> Arguments { get; }
    public AggregateDataTypeInfo OutputType { get; }
    public IReadOnlyList<string> Errors { get; }

    /// <summary>
    /// Fallback using the formula itself as canonical form, with no dependencies, arguments or
    /// errors and a non-mandatory string output type.
    /// </summary>
    public static AnalysisResult Empty(string canonicalForm)
      => new(canonicalForm, Array.Empty<string>(), Array.Empty<string>(), AggregateDataTypeInfo.NonMandatoryString, Array.Empty<string>());

    public AnalysisResult(string canonicalForm, IEnumerable<string> dependencies, IEnumerable<string> arguments, AggregateDataTypeInfo outputType,
      IEnumerable<string> errors)
    {
      CanonicalForm = canonicalForm;
      // The sequences are copied into lists, so later changes to the passed sequences do not show
      // here.
      Dependencies = dependencies.ToList();
      Errors = errors.ToList();
      Arguments = arguments.ToList();
      OutputType = outputType;
    }
  }

  public class SchemaProvidingAnalyzer
  {
    private readonly SdoSpaceCatalog _sdoSpaces;
    private readonly IAnalyzer _analyzer;

    public SchemaProvidingAnalyzer(SdoSpaceCatalog sdoSpaces, IAnalyzer analyzer)
    {
      _sdoSpaces = sdoSpaces;
      _analyzer = analyzer;
    }

    public AnalysisResult Analyze(string formula, string dataSpace, string rootPath, TemplatedItem[] templatedFields)
    {
      var space = _sdoSpaces.Get(dataSpace);
      // An unknown data space is not an error: the formula comes back unchanged with no errors.
      if (space == null)
        return AnalysisResult.Empty(formula);

      // ThisContext and ExpressionProvider are left unset here.
      var input = new AnalysisInput
      {
        Formula = formula,
        RootPath = rootPath,
        Schema = space.LoadSchema(),
        TemplatedFields = templatedFields
      };
      return _analyzer.Analyze(input);

    }
  }

}

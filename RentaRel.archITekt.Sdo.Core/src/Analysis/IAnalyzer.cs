/*
 * Single-method contract that turns an analysis input into an analysis result.
 */
namespace RentaRel.archITekt.Sdo.Core.Analysis;

public interface IAnalyzer
{
  AnalysisResult Analyze(AnalysisInput input);
}

/*
 * Options for C# transformations: the default, or also emitting the source.
 */
namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode;

public enum CSharpOptions
{
  Default,
  EmitSource
}

/*
 * Returns a MetaData description of itself on request.
 */
namespace RentaRel.archITekt.Sdo.Core.Transformations;

public interface IWithMetaDescription
{
  MetaData GetMetaDescription();
}

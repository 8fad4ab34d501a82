/*
 * Internal sink that accepts values pushed as plain objects.
 */
namespace RentaRel.archITekt.Sdo.Core.Reactive;

internal interface IValueDistributor
{
  void Push(object value);
}

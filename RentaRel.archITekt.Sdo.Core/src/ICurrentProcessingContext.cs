/*
 * Supplies a reference-type object for a string id, given a creator function that receives that
 * id.
 */
using System;

namespace RentaRel.archITekt.Sdo.Core;

public interface ICurrentProcessingContext
{
  T GetOrAdd<T>(string id, Func<string, T> creator) where T : class;
}

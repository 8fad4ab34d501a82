/*
 * Loads a schema on demand and raises SchemaChanged to signal that the schema has changed.
 */
using System;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces;

public interface IDataSpaceSource
{
  SchemaSpec LoadSchema();

  event EventHandler SchemaChanged;
}

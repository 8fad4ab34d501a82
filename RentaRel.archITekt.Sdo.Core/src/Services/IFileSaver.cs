/*
 * Saves a batch of files, returning a bool and handing back errors through an out collection.
 */
using System.Collections.Generic;

namespace RentaRel.archITekt.Sdo.Core.Services;

public interface IFileSaver
{
  bool Save(IEnumerable<FileContent> files, out IReadOnlyCollection<FileSaveError> errors);
}

/*
 * Two events announcing a refreshed file tree and imported files.
 */
using System;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces;

public interface IFileSystemWatch
{
  event EventHandler<EventArgs> FileTreeRefreshed;

  event EventHandler<EventArgs> FilesImported;
}

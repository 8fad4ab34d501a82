/*
 * File-system watch whose two events are declared but never raised by this class, for callers that
 * need no change notifications.
 */
using System;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces
{
    public class NullFileSystemWatch : IFileSystemWatch
    {
        public static IFileSystemWatch Instance { get; } = new NullFileSystemWatch();

        public event EventHandler<EventArgs> FileTreeRefreshed;
        public event EventHandler<EventArgs> FilesImported;
    }
}

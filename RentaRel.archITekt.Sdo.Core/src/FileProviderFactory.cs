/*
 * Delegate that creates an IFileProvider from a file extension and a sub-path.
 */
using RentaRel.archITekt.Sdo.Core.Services;

namespace RentaRel.archITekt.Sdo.Core;

public delegate IFileProvider FileProviderFactory(string extension, string subPath);

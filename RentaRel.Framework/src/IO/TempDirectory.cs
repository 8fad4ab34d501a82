/*
 * Creates a uniquely named folder under the system temp path when constructed, and deletes it with
 * all its contents on Dispose, swallowing every I/O error.
 */
using System;
using System.IO;
using System.Threading;

namespace RentaRel.Framework.IO
{
public sealed class TempDirectory : IDisposable
{
public TempDirectory()
{
Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
Clear();
Create();
}

public string Path { get; private set; }

private void Create()
{
try
{
if(!Directory.Exists(Path))
{
Directory.CreateDirectory(Path);
}
}
catch
{
}
}

private void Clear()
{
try
{
if(Directory.Exists(Path))
{
foreach(var file in Directory.GetFiles(Path, "*.*", SearchOption.AllDirectories))
{
File.SetAttributes(file, File.GetAttributes(file) & ~FileAttributes.ReadOnly);
}
}
}
catch
{
}

// Deletion is tried up to five times, one second apart, so a folder whose files are briefly locked
// can still be removed; after the fifth failure it gives up silently.
var count = 5;
while(true)
{
try
{
if(Directory.Exists(Path))
{
Directory.Delete(Path, true);
}
break;
}
catch
{
if(--count == 0)
{
break;
}
Thread.Sleep(1000);
}
}
}

public void Dispose()
{
Clear();
GC.SuppressFinalize(this);
}
}
}

// Stands in for the version server itself, keeping versions as files: each file under the working
// folder is one valid version; its folder, name and extension give the version's path, name and type, and
// its id is derived from its path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RentaRel.VersionServer.Exceptions;
using RentaRel.VersionServer.Query.Filtering;

namespace RentaRel.VersionServer.Impl {
  /// <summary>
  /// Reads versions from the files of a working folder.
  /// </summary>
  public partial class FileSystemVersionServer : IVersionServerService, IVersionServerBrowser {
    private readonly string m_root;
    private FileSystemWatcher m_watcher;

    /// <summary>
    /// Initializes a new instance of the <see cref="FileSystemVersionServer"/> class over a folder (made if missing).
    /// </summary>
    public FileSystemVersionServer(string a_root) {
      m_root = Path.GetFullPath(a_root);
      Directory.CreateDirectory(m_root);
    }

    /// <summary>
    /// Raised when a file of the working folder changes, once the folder is watched.
    /// </summary>
    public event EventHandler Changed;

    /// <summary>
    /// Gets the content of a version: its bytes (<c>byte[]</c>), its UTF-8 text (<c>string</c>) or what a registered format reads from the text.
    /// </summary>
    public T GetValidContent<T>(VersionId a_versionId) {
      var file = FindFile(a_versionId.Id);
      if (typeof(T) == typeof(byte[]))
        return (T)(object)File.ReadAllBytes(file);
      if (typeof(T) == typeof(string))
        return (T)(object)File.ReadAllText(file, Encoding.UTF8);
      // Other types are read from the text through the format registered for them.
      object read;
      if (Config.VersionServerContentDeserialization.TryDeserialize(typeof(T), File.ReadAllText(file, Encoding.UTF8), a_versionId, out read))
        return (T)read;
      throw new NotSupportedException("Version content is read as byte[] or string, not " + typeof(T) + ".");
    }

    /// <inheritdoc />
    public string GetVersionFullPath(Guid a_versionId) {
      return Describe(FindFile(a_versionId)).FullPath;
    }

    /// <inheritdoc />
    public IEnumerable<VersionInfo> GetVersions(Filter a_filter) {
      return Directory.EnumerateFiles(m_root, "*", SearchOption.AllDirectories).Select(Describe).Where(a_filter.IsMatch).ToList();
    }

    /// <summary>
    /// Starts watching the working folder, raising <see cref="Changed"/> on every change.
    /// </summary>
    public void WatchWorkingDirectory() {
      if (m_watcher != null)
        return;
      m_watcher = new FileSystemWatcher(m_root) { IncludeSubdirectories = true };
      FileSystemEventHandler changed = (a_sender, a_args) => Changed?.Invoke(this, EventArgs.Empty);
      m_watcher.Changed += changed;
      m_watcher.Created += changed;
      m_watcher.Deleted += changed;
      m_watcher.Renamed += (a_sender, a_args) => Changed?.Invoke(this, EventArgs.Empty);
      m_watcher.EnableRaisingEvents = true;
    }

    private string FindFile(Guid a_versionId) {
      var file = Directory.EnumerateFiles(m_root, "*", SearchOption.AllDirectories).FirstOrDefault(f => Describe(f).Id.Id == a_versionId);
      if (file == null)
        throw new VersionNotExistsException(a_versionId);
      return file;
    }

    private VersionInfo Describe(string a_file) {
      var relative = a_file.Substring(m_root.Length).Replace('\\', '/').TrimStart('/');
      using (var md5 = MD5.Create()) {
        var folder = Path.GetDirectoryName(relative)?.Replace('\\', '/');
        return new VersionInfo {
          Id = new VersionId(new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(relative.ToLowerInvariant())))),
          Name = Path.GetFileNameWithoutExtension(relative),
          Type = Path.GetExtension(relative).TrimStart('.'),
          Path = "/" + folder
        };
      }
    }
  }
}

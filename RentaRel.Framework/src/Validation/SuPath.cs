using System;
using System.IO;
using RentaRel.Framework.Validation;

namespace RentaRel.Framework.Validation {
  /// <summary>
  /// Podpowiada, jak szukać plików.
  /// </summary>
  public static class SuPath
  {
    /// <summary>
    /// Zwraca pełną ścieżkę; ścieżki względne są liczone od katalogu aplikacji.
    /// </summary>
    /// <param name="a_path">Informacja do przetworzenia.</param>
    /// <returns>Pełna ścieżka.</returns>
    public static string GetFullPath( string a_path )
    {      
      // A null path is returned unchanged instead of causing an exception.
      if (a_path == null) return null;
      if (Path.IsPathRooted(a_path))
      {
        // If the root is only a separator, the path is rooted on the current drive and not a full
        // path. It is tied to the drive of the application directory so the result does not depend
        // on the process's current directory.
        if (Path.GetPathRoot(a_path) == Path.DirectorySeparatorChar.ToString() || Path.GetPathRoot(a_path) == Path.AltDirectorySeparatorChar.ToString())
        {
          // fix for patches pointing on the root of current drive: "\folder\file"
          var applicationDriveRoot = Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory);
          // A lone separator means the root of that drive.
          if (a_path.Length == 1)
            return applicationDriveRoot;
          return Path.Combine(applicationDriveRoot, a_path.Substring(1));
        }
        else
        {
          return a_path;
        }
      }
      // A relative path is resolved against the application base directory, not the process
      // working directory.
      return Path.Combine(AppDomain.CurrentDomain.BaseDirectory,a_path);
    }
    /// <summary>
    /// Łączy części ścieżki.
    /// </summary>
    /// <param name="a_pathParts">Części ścieżki.</param>
    /// <returns>Połączona ścieżka.</returns>
    public static string Combine(params string[] a_pathParts)
    {
      if (a_pathParts == null) throw new ArgumentNullException("a_pathParts");
      // An empty array gives null instead of an empty string.
      if (a_pathParts.Length == 0) return null;
      if (a_pathParts.Length == 1) return a_pathParts[0];
      string path = a_pathParts[0];
      for (int i = 1; i < a_pathParts.Length; i++)
        path = Path.Combine(path, a_pathParts[i]);
      return path;
    }
  }
}

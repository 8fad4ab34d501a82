/*
 * Probes file-system access by actually opening, creating or listing paths, and reports the
 * outcome as a string: null on success, otherwise a_messagePrefix, a tab and the exception
 * message. Every exception is caught, so callers branch on null instead of handling errors.
 */
using System;
using System.Text;

namespace RentaRel.Framework.Environment
{
  /// <summary>
  /// Różne sprawdzianu
  /// </summary>
  public static class Check
  {
    public static string FileWritable(string a_path, string a_messagePrefix)
    {
      try
      {
        // OpenOrCreate creates the file when it is missing and leaves it behind; an existing file
        // is opened without truncation.
        using (new System.IO.FileStream(a_path, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write))
        {
        }
        return null;
      }
      catch (Exception e)
      {
        return a_messagePrefix + "\t" + e.Message;
      }
    }

    public static string DirWritable(string a_path, string a_messagePrefix)
    {
      // A GUID in the name keeps the probe from clashing with an existing file or a concurrent
      // check.
      string filename = System.IO.Path.Combine(a_path, "TEMP_TEST_FILE_DELETE_ME_" + System.Guid.NewGuid().ToString());
      try
      {
        // ReSharper disable once UnusedVariable
        using (var file = System.IO.File.Create(filename))
        {
        }
        return null;
      }
      catch (Exception e)
      {
        return a_messagePrefix + "\t" + e.Message;
      }
      finally
      {
        // Runs after either return. A failed delete, including when the file was never created, is
        // ignored so it cannot replace the result.
        try
        {
          System.IO.File.Delete(filename);
        }
        catch
        {
        }
      }
    }

    public static string DirReadable(string a_path, string a_messagePrefix)
    {
      try
      {
        System.IO.Directory.GetFiles(a_path);
        return null;
      }
      catch (Exception e)
      {
        return a_messagePrefix + "\t" + e.Message;
      }
    }

    public static string FileReadable(string a_path, string a_messagePrefix)
    {
      try
      {
        using (new System.IO.FileStream(a_path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
        {
        }
        return null;
      }
      catch (Exception e)
      {
        return a_messagePrefix + "\t" + e.Message;
      }
    }

    public static string FilesReadable(string a_path, string a_messagePrefix)
    {
      try
      {
        // Stops at the first file that cannot be opened; a directory with no files returns null.
        foreach (string file in System.IO.Directory.GetFiles(a_path))
        {
          using (new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read))
          {
          }
        }
        return null;
      }
      catch (Exception e)
      {
        return a_messagePrefix + "\t" + e.Message;
      }
    }

    public static string FilesReadable(string a_path, string a_messagePrefix, params string[] a_fileNames)
    {
      var builder = new StringBuilder();
      foreach (string file in a_fileNames)
      {
        try
        {
          using (new System.IO.FileStream(System.IO.Path.Combine(a_path, file), System.IO.FileMode.Open, System.IO.FileAccess.Read))
          {
          }
        }
        catch (Exception e)
        {
          // Failures are collected for every name instead of stopping at the first, each appended
          // directly after the previous one. An empty name list returns null.
          builder.AppendFormat("{0}\t{1}", a_messagePrefix, e.Message);
        }
      }
      return builder.Length > 0 ? builder.ToString() : null;
    }

    public static string FilesWritable(string a_path, string a_messagePrefix)
    {
      try
      {
        foreach (string file in System.IO.Directory.GetFiles(a_path))
        {
          // Opening with write access only tests permissions: FileMode.Open neither creates nor
          // truncates, so contents stay unchanged.
          using (new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Write))
          {
          }
        }
        return null;
      }
      catch (Exception e)
      {
        return a_messagePrefix + "\t" + e.Message;
      }
    }
  }
}

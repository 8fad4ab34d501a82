using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;

using RentaRel.Framework.Log;

namespace RentaRel.Framework.Composition.Configuration
{
  /// <summary>
  /// Provides assembly catalog blacklisting capabilities.
  /// </summary>
  public class TextFilesBlackListPolicy : IBlackListPolicy
  {
    /// <summary>
    /// Creates blacklist files search pattern.
    /// </summary>
    private const string SEARCH_FILE_PATTERN = "*.mef";
    /// <summary>
    /// Blacklist file extensions pattern.
    /// </summary>
    public const string BLACKLIST_FILE_EXTENSION = "blacklist.mef";
    /// <summary>
    /// Composable parts cpecification file extensions pattern.
    /// </summary>
    public const string EXPORT_FILE_EXTENSION = "exports.mef";
    private readonly List<string> m_searchDirectories;

    /// <summary>
    /// Initializes a new instance of the <see cref="TextFilesBlackListPolicy" /> class.
    /// </summary>
    /// <param name="a_searchDirectories">The search directories.</param>
    /// <exception cref="ArgumentNullException"><paramref name="a_searchDirectories"/> is a <see langword="null"/> reference.</exception>
    public TextFilesBlackListPolicy(IEnumerable<string> a_searchDirectories)
    {
      if (a_searchDirectories == null)
      {
        throw new ArgumentNullException(nameof(a_searchDirectories));
      }

      m_searchDirectories = a_searchDirectories.ToList();
    }

    /// <summary>
    /// Filters given collections of files.
    /// </summary>
    /// <param name="a_files">The files to filter.</param>
    /// <remarks>
    ///   <para>
    /// Removes the files listed in the blacklist.mef files found in the search directories and loads
    /// the prefetched composable parts definitions from the exports.mef files found there.
    ///   </para>
    /// </remarks>
    public void Filter(HashSet<string> a_files)
    {
      // A single *.mef scan serves both file kinds. A name matches blacklist.mef or exports.mef by
      // suffix, so for instance "my.blacklist.mef" also counts.
      var search =
        m_searchDirectories.Where(Directory.Exists)
        .SelectMany(d => Directory.EnumerateFiles(d, SEARCH_FILE_PATTERN)).ToArray();

      var blacklistFiles = search
        .Where(f => f.EndsWith(BLACKLIST_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase)).ToArray();

      if (blacklistFiles.Length > 0)
      {
        Logger.LogDebug("MEF", "Loading blacklists of assemblies without any composable parts: {0}.", null, string.Join(", ", blacklistFiles));
        // Each line is taken as an exact file name including its extension and is compared
        // case-insensitively. Lines are not trimmed, so surrounding spaces prevent a match.
        var blacklist = new HashSet<string>(blacklistFiles.SelectMany(File.ReadAllLines), StringComparer.OrdinalIgnoreCase);
        // The set passed in is changed in place, and the caller loads whatever remains.
        a_files.RemoveWhere(f => blacklist.Contains(Path.GetFileName(f)));
      }
      else
      {
        Logger.LogInfo("MEF", "No {0} file was found in any of the probing directories: {1}.", null,
          BLACKLIST_FILE_EXTENSION, string.Join(", ", m_searchDirectories));
      }

      var exportsFiles = search
        .Where(f => f.EndsWith(EXPORT_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase)).ToArray();
      
      if (exportsFiles.Length > 0)
      {
        Logger.LogDebug("MEF", "Loading prefetched composable parts definitions from {0}.", null, string.Join(", ", exportsFiles));
        foreach (var file in exportsFiles)
        {
          // Exports files are read even when no blacklist exists, and every file found is loaded
          // in directory order.
          File.ReadAllText(file).LoadJson();
        }
      }
    }

    /// <summary>
    /// Gets the help text to include into the logs for analysis.
    /// </summary>
    /// <param name="a_file">The file.</param>
    /// <returns>
    /// Help text to log file.
    /// </returns>
    public string GetAddToBlacklistHelpText(string a_file)
    {
      return "Consider adding file '" + a_file + "' to your custom blacklist.mef file located in any of the probing directories";
    }
  }
}

using System;
using System.IO;
using System.Collections;

namespace RentaRel.Framework.IO
{
	/// <summary>
	/// Collects full file paths into an ArrayList, optionally walking subdirectories.
	/// </summary>
	public class FilePathFinder
	{
		/// <summary>
		/// Gets all file names in directory a_directory with filter a_filter
		/// </summary>
		/// <param name="a_directory">
		/// Directory to find in.
		/// </param>
		/// <param name="a_fileList">
		/// ArrayList to add a file names to; it's not cleared.
		/// </param>
		/// <param name="a_recursive">
		/// If true, searc in subdirectories will be coducted.
		/// </param>
		/// <param name="a_filter">
		/// Fiter for search; If null -> all files.
		/// </param>
		public void GetFileNamesFromDirectory(string a_directory, 
			ArrayList a_fileList, bool a_recursive, string a_filter)
		{
			// An empty path is skipped silently.
			if (a_directory.Length != 0)
			{
				DirectoryInfo	dirInfo	= new DirectoryInfo(a_directory);
				GetFilePathsFromDirectory(dirInfo, a_fileList, a_recursive, a_filter);
			}
		}

		public void GetFileNamesFromDirectory(string a_directory, 
			ArrayList a_fileList)
		{
			if (a_directory.Length != 0)
			{
				DirectoryInfo	dirInfo	= new DirectoryInfo(a_directory);
				// An empty filter becomes "*" later. Passing null would throw.
				GetFilePathsFromDirectory(dirInfo, a_fileList, true, String.Empty);
			}
		}

		/// <summary>
		/// Gets all file paths in directory a_directory with filter a_filter
		/// </summary>
		/// <param name="a_directory">
		/// Directory to find in.
		/// </param>
		/// <param name="a_recursive">
		/// If true, searc in subdirectories will be coducted.
		/// </param>
		/// <param name="a_filter">
		/// Fiter for search; If null -> all files.
		/// </param>
		public ArrayList GetFileNamesFromDirectory(string a_directory, bool a_recursive, string a_filter)
		{
			ArrayList files = new ArrayList();
			GetFileNamesFromDirectory(a_directory, files, a_recursive, a_filter);
			return files;
		}
		
		protected void GetFilePathsFromDirectory(DirectoryInfo a_dirInfo, 
			ArrayList a_fileList, bool a_recursive, string a_filter)
		{
			// Null throws here, contrary to the summary. Only an empty filter means all files.
			if (a_filter == null)
				throw new ArgumentNullException("a_filter");
			if (a_dirInfo == null)
				throw new ArgumentNullException("a_dirInfo");
		 
			if (a_filter.Length == 0)
				a_filter = "*";

			foreach (FileInfo	file in a_dirInfo.GetFiles(a_filter))
			{
				// A null list throws only once a matching file is found, so an empty directory
				// does not throw.
				if (a_fileList == null)
					throw new ArgumentNullException("a_fileList");
				a_fileList.Add(file.FullName);
			}

			if (a_recursive)
			{
				// The same filter applies at every level of the recursion.
				foreach (DirectoryInfo subDir in a_dirInfo.GetDirectories())
				{
					GetFilePathsFromDirectory(subDir, a_fileList, a_recursive, a_filter);
				}
			}
		}
	}
}

/*
 * Optionally writes generated source code to disk, switched on by the DebugHelper.SaveSources app
 * setting. The setting is read once on first use and cached for the process, and a missing or
 * unparseable value means off.
 */
using System;
using System.Configuration;
using System.IO;
using System.Threading;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
	public static class DebugHelper
	{
		private static readonly Lazy<bool> _saveSources =
			new Lazy<bool>(GetFromConfig, LazyThreadSafetyMode.ExecutionAndPublication);

		public static bool SaveSources => _saveSources.Value;

		private static bool GetFromConfig()
		{
			return bool.TryParse(ConfigurationManager.AppSettings["DebugHelper.SaveSources"], out var result) && result;
		}

		/// <summary>
		/// The file goes into a fixed folder on drive C, with ".cs" appended to the given name.
		/// </summary>
		public static string GetSourceFileName(string fileName) => $@"C:\SDO\zrodla\{fileName}.cs";

		public static void SaveSource(string fileName, string codeModule)
		{
			if (!_saveSources.Value)
			{
				return;
			}

			SaveSourceInternal(GetSourceFileName(fileName), codeModule);
		}

		private static void SaveSourceInternal(string filePath, string moduleCode)
		{
			// Any exception from creating the folder or writing the file is swallowed, so saving
			// sources never fails the caller.
			try
			{
				if (!Directory.Exists(Path.GetDirectoryName(filePath)))
				{
					_ = Directory.CreateDirectory(Path.GetDirectoryName(filePath));
				}

				File.WriteAllText(filePath, moduleCode);
			}
			catch (Exception)
			{
			}
		}
	}
}

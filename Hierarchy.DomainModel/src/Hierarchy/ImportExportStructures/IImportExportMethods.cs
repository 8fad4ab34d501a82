namespace Hierarchy.ImportExportStructures
{
	/// <summary>
	/// callbacks impplemented by ImportExportEntries.
	/// </summary>
	internal interface IImportExportMethods
	{
		/// <summary>
		/// Appends entity data into StringBuilder..
		/// </summary>
		/// <returns>StringBuilder.ToString</returns>
		string WriteEntityData();
	}
}

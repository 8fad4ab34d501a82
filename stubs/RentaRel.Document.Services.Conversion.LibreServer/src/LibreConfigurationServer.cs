// Stands in for the LibreOffice pool's settings (RentaRel.Document.Services.Conversion.LibreServer.LibreConfigurationServer).
namespace RentaRel.Document.Services.Conversion.LibreServer
{
    /// <summary>
    /// Settings of the LibreOffice conversion pool.
    /// </summary>
    public class LibreConfigurationServer
    {
        /// <summary>
        /// Gets or sets the path of the real pool's Java bridge; this stand-in calls soffice itself and reads it not.
        /// </summary>
        public string LibreConverterJarPath { get; set; }

        /// <summary>
        /// Gets or sets the document each worker converts once at start, to prove LibreOffice works.
        /// </summary>
        public string InitialDocumentPath { get; set; }

        /// <summary>
        /// Gets or sets the folder of the workers' profiles and working files.
        /// </summary>
        public string RootPath { get; set; }

        /// <summary>
        /// Gets or sets LibreOffice's program folder (the one holding soffice).
        /// </summary>
        public string BinPath { get; set; }

        /// <summary>
        /// Gets or sets the time one conversion may take, in seconds.
        /// </summary>
        public int WorkTimeOut { get; set; }

        /// <summary>
        /// Gets or sets whether the root folder is emptied at start.
        /// </summary>
        public bool ForceCleanWorkingPath { get; set; }

        /// <summary>
        /// Gets or sets the number of workers (conversions run at once).
        /// </summary>
        public int WorkerAmount { get; set; }

        /// <summary>
        /// Gets or sets the first worker's port; the workers are numbered by port from it.
        /// </summary>
        public int StartingPort { get; set; }
    }
}

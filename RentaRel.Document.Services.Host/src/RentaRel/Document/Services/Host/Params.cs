using System.Diagnostics.CodeAnalysis;

namespace RentaRel.Document.Services.Host
{
    /// <summary>
    /// Holds command line switch names.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal static class Params
    {
        /// <summary>
        /// Starts in daemon mode.
        /// </summary>
        public const string DeamonMode = "-d";
    }
}

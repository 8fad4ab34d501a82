// Stands in for the engine's exception for a template or schema the repository does not hold.
using System;

namespace RentaRel.Document.Services.Core.Exceptions
{
    /// <summary>
    /// Thrown when no template or schema is stored at the asked path.
    /// </summary>
    [Serializable]
    public class RepositoryItemNotFoundException : Exception
    {
        public RepositoryItemNotFoundException(string path)
            : base("The repository holds nothing at '" + path + "'.")
        {
        }
    }
}

using System.Collections.ObjectModel;
using System.IO;

namespace RentaRel.Framework.Web.Core.WebControls
{
/// <summary>
/// Defines methods and properties for an uploaded data handler.
/// </summary>
public interface IUploadDataHandler
{
    /// <summary>
    /// Gets or sets the upload key.
    /// </summary>
    string UploadKey { get; set; }
    /// <summary>
    /// Gets or sets the access string.
    /// </summary>
    string AccessString { get; set; }


    /// <summary>
    /// Initializes this instance.
    /// </summary>
    void Initialize();


    /// <summary>
    /// Saves the specified data.
    /// </summary>
    /// <param name="a_name">The name.</param>
    /// <param name="a_data">The data.</param>
    void Write(string a_name, byte[] a_data, int a_startLocation, int a_writeBytes, bool a_streamEnd);

    /// <summary>
    /// Saves the specified empty data.
    /// </summary>
    /// <param name="a_name">The name of the file.</param>
    /// <param name="a_data">The data.</param>
    void Save(string a_name, byte[] a_data);

    /// <summary>
    /// Reads the specified name as a file stream.
    /// </summary>
    /// <param name="a_name">The name of the file from which to create a stream.</param>
    /// <returns>A file stream containing the uploaded file.</returns>
    Stream Read(string a_name);

    /// <summary>
    /// Gets the list of all files handled by this handler.
    /// </summary>
    Collection<string> GetList { get; }
}
}

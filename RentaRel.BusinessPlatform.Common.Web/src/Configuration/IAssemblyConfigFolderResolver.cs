/*
 * Resolves CSS folders for an assembly given by its full name; CssFolder also takes a folder
 * argument, while LocalCssFolder does not.
 */
namespace RentaRel.BusinessPlatform.Common.Web.Configuration
{
    public interface IAssemblyConfigFolderResolver
    {
        string CssFolder(string assemblyFullName ,string cssFolder);
        string LocalCssFolder(string assemblyFullName);

    }
}

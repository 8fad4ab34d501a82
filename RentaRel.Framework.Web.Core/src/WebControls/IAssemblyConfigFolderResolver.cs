/*
 * Resolves CSS folder strings from an assembly full name; one variant also takes a folder.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IAssemblyConfigFolderResolver
    {
        string CssFolder(string a_assemblyFullName, string a_cssFolder);

        string LocalCssFolder(string a_assemblyFullName);
    }
}

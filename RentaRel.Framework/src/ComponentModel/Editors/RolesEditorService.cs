/*
 * Abstract UITypeEditor base that adds no members of its own.
 */
using System.Drawing.Design;

namespace RentaRel.Framework.ComponentModel.Editors
{
    public abstract class RolesEditorService : UITypeEditor
    {
        protected RolesEditorService()
        {
        }
    }
}

/*
 * Loads the WebControls assembly from the web application's bin directory by file path, creates
 * the attributes list control by its full type name and calls Initialize before returning it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Web;

namespace RentaRel.Identity.Provider.WebControls.Attribute.AttributeConfiguration
{
    public static class AttributeControlLoader
    {
        public static IAttributeControl LoadAttributeControl()
        {
            try
            {
                var dllPath = Path.Combine(HttpRuntime.BinDirectory, "RentaRel.Identity.Provider.WebControls.dll");
                var attributeControl = Assembly.LoadFrom(dllPath).CreateInstance("RentaRel.Identity.Provider.WebControls.Attribute.AttributesList") as IAttributeControl;

                attributeControl.Initialize();

                return attributeControl;
            }
            catch (TypeLoadException)
            {
                throw;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

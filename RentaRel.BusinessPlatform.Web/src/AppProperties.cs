/*
 * Exposes application settings through one shared instance: a maintenance flag and text, the
 * application name, and a shortened version string, each read through the base class getters.
 */
using RentaRel.BusinessPlatform.Common.Web;

namespace RentaRel.BusinessPlatform.Web;

public class AppProperties : BaseProperties
{
    public static AppProperties Instance { get; } = new AppProperties();

    public const string DESIGN_MODE = "DESIGN_MODE";

    private AppProperties()
    {
    }

    public bool Maintenance
    {
        get
        {
            // Maintenance is on only when the stored value is exactly 1.
            return GetInt32("MAINTENANCE") == 1;
        }
    }

    public string MaintenanceText
    {
        get
        {
            return GetString("MAINTENANCE_TEXT");
        }
    }

    public virtual string AppName
    {
        get
        {
            return GetString("ApplicationName");
        }
    }

    public virtual string AppVersion
    {
        get
        {
            // Keeps only the text before the first '+', so 3.2.1+abc gives 3.2.1; a version with
            // no '+' is returned whole.
            return Core.PlatformVersion.AppVersion.Split('+')[0];
        }
    }
}

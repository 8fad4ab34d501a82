/*
 * Decides from the DoNotCompressViewState app setting whether page view state is compressed, and
 * which hidden field name carries it.
 */
using System.Configuration;

namespace RentaRel.BusinessPlatform.Common.Web.Controls {
  public static class ViewStateHelper {
    private const string DoNotCompressViewStateConfigKey = "DoNotCompressViewState";
    internal const string ViewStateKey = "__VIEWSTATE";
    internal const string CompressedViewStateKey = "__CVS";

    internal static bool DoNotCompressViewStateStatic
    {
      get
      {
        var configValue = ConfigurationManager.AppSettings[DoNotCompressViewStateConfigKey];
        bool boolValue;

        // Only a value that parses as true turns compression off; a missing, empty or unparsable
        // value such as yes leaves it on. The setting is read again on every access.
        return configValue != null && bool.TryParse(configValue, out boolValue) && boolValue;
      }
    }

    internal static string CorrectViewStateTag
    {
      get
      {
        if (DoNotCompressViewStateStatic)
          return ViewStateKey;

        return CompressedViewStateKey;
      }
    }
  }
}

/*
 * Keeps navigation input parameters in session state between pages. StoreParameters saves them
 * under a new Guid in a FormParameters instance held in Session["FormParameters"] and returns
 * "&fp=" followed by the Guid. RestoreParameters finds them again by an explicit key, or by the
 * "fp" query-string value, and throws a NavigationException when the key is not stored. The static
 * helpers and the Guid-based overloads go through ObjectBuilder.GetInstance<IFormParameters>().
 * Whichever instance serves the call, the data is always read from and written to the session-held
 * instance, not to this one.
 */
using System;
using System.Collections.Concurrent;
using System.Web;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls.Navigation;
using RentaRel.Framework;
using RentaRel.Framework.Composition.ServiceLocation;
using RentaRel.BusinessPlatform.Core;

namespace RentaRel.BusinessPlatform.Web.Navigation.Utils
{
   /// <summary>
   /// Serializable so instances can be kept in session state modes that serialize their values.
   /// </summary>
   [Serializable]
   [ApplicationServiceExport]
   [PlatformServiceMetadata(PlatformElementType.Web, typeof(IFormParameters), null, Scope.PerHttpSession)]
   public class FormParameters : IFormParameters
   {
      #region Fields

      private readonly ConcurrentDictionary<Guid, InputParameters> _inputParameterses = new ConcurrentDictionary<Guid, InputParameters>();

      #endregion Fields

      #region Methods

      public static string Store(INavigationArgsWithInputParameters navigationData)
      {
         Guid storedKey;
         return ObjectBuilder.GetInstance<IFormParameters>().StoreParameters(navigationData, out storedKey);
      }

      public static void TryRestore(INavigationArgsWithInputParameters navigationData)
      {
         InputParameters inputParameters;
         if (ObjectBuilder.GetInstance<IFormParameters>().RestoreParameters(out inputParameters))
         {
            navigationData.Parameters = inputParameters;
         }
      }

      public string StoreParameters(INavigationArgsWithInputParameters navigationData, out Guid key)
      {
         // Null or empty parameters store nothing: the key is set to Guid.Empty and null is
         // returned.
         if (navigationData.Parameters?.Count > 0)
         {
            key = Guid.NewGuid();
            // The storage instance is created on first use and written back to the session, so
            // later requests in the same session find it.
            var sessionStorage = HttpContext.Current.Session["FormParameters"] as FormParameters ?? new FormParameters();
            HttpContext.Current.Session["FormParameters"] = sessionStorage;
            sessionStorage._inputParameterses[key] = navigationData.Parameters;

            return string.Format("&{0}={1}", "fp", key);
         }

         key = Guid.Empty;
         return null;
      }

      public bool RestoreParameters(out InputParameters inputParameters, Guid? storedKey = null)
      {
         inputParameters = null;

         // A missing key or Guid.Empty falls back to the "fp" query-string value. When that is
         // absent too, false is returned and inputParameters stays null.
         if (storedKey.HasValue == false || storedKey == Guid.Empty)
         {
            if (PageHelper.IsQueryStringKeyPresent((Page)HttpContext.Current.CurrentHandler, "fp"))
            {
               return this.RestoreParameters(PageHelper.GetGuidFromQueryString("fp"), out inputParameters);
            }
         }
         else
         {
            return this.RestoreParameters(storedKey.Value, out inputParameters);
         }

         return false;
      }

      private bool RestoreParameters(Guid key, out InputParameters inputParameters)
      {
         inputParameters = null;

         var sessionStorage = HttpContext.Current.Session["FormParameters"] as FormParameters;

         // An unknown key, or no storage in the session, throws instead of returning false,
         // because a form that expects parameters cannot continue without them.
         if (sessionStorage == null || sessionStorage._inputParameterses.ContainsKey(key) == false)
         {
            throw new NavigationException(RentaRel.BusinessPlatform.Web.Resources.Lang.Web.FormularzPowienienZawieracParametryJednakNieZostalyOneDoNiegoPrzekazane);
         }

         inputParameters = sessionStorage._inputParameterses[key];

         return true;
      }

      public InputParameters RestoreParameters(Guid key)
      {
         InputParameters inputParameters;

         // Guid.Empty gives null without any lookup. Any other key is passed explicitly, so the
         // query string is ignored, and a key that is not stored throws the NavigationException
         // above.
         return key != Guid.Empty ? ObjectBuilder.GetInstance<IFormParameters>().RestoreParameters(out inputParameters, key) ? inputParameters : null : null;
      }

      public Guid StoreParameters(INavigationArgsWithInputParameters navigationArgsWithInputParameters)
      {
         // Null parameters give Guid.Empty. An empty collection also ends as Guid.Empty, because
         // StoreParameters then returns null.
         if (navigationArgsWithInputParameters.Parameters == null)
         {
            return Guid.Empty;
         }

         Guid result;
         var stored = ObjectBuilder.GetInstance<IFormParameters>().StoreParameters(navigationArgsWithInputParameters, out result);
         if (string.IsNullOrEmpty(stored))
         {
            return Guid.Empty;
         }

         return result;
      }

      #endregion Methods
   }
}

using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using RentaRel.Framework.Log;

namespace RentaRel.Framework.Composition.ServiceLocation
{
  /// <summary>
  /// An agent responsible for services registration stage of the application initialization.
  /// </summary>
  /// <seealso cref="ApplicationConfigurator">ApplicationConfigurator</seealso>
  static public class ApplicationServicesManager
  {
    private static void OnServicesConfigured(string a_target) =>
      ServicesConfigured?.Invoke(null, new TargetEventArgs(a_target));

    /// <summary>
    /// Configures services for the specified target environment.
    /// </summary>
    /// <param name="a_target">A string that represents the service host target environment for which the part metadata applies. 
    /// <note type="implementnotes">Only services exporting <see cref="ApplicationServiceMetadataBaseAttribute" /> with the same 
    /// target will be configured.</note>
    /// </param>
    /// <exception cref="ApplicationCompositionException">Thrown if aplication configuration stage initialization fails.</exception>
    /// <remarks>
    ///   <para>
    /// This method implements the <em>service initialization</em> stage of the application initialization process. 
    /// Its job is to find and register all the <see cref="IApplicationService" /> exports that the aplication composition container contains.
    ///   </para>
    ///   <para>
    /// The service registration initialization is invoked by <see cref="ServiceHostBootstrapperBase.ConfigureApplication" />
    /// method at the application startup.
    ///   </para>
    /// </remarks>
    static public void Configure(string a_target)
    {
      Logger.LogInfo("MEF", "[{0}] Starting service registration stage.", null, a_target);
      var container = ObjectBuilder.GetInstance<CompositionContainer>();

      try
      {
        // Because the attribute allows multiple uses, MEF merges its properties into parallel
        // arrays. Index i of ServiceType, Targets, Name and Scope therefore all describe the same
        // attribute use.
        foreach (var part in container.GetExportsAndType<object, IApplicationServiceMetadata>())
        {
          var partType = part.Item1;
          var metadata = part.Item3;
          if (metadata.ServiceType != null)
          {
            // Each attribute use registers at most one service type. A part carrying two
            // attributes, for example, is visited twice by this loop, with i equal to 0 and then
            // 1.
            for (var i = 0; i < metadata.ServiceType.Length; i++)
            {
              // Targets[i] is itself a string array. A use is skipped unless its own target list
              // contains a_target, so a use with targets ["Web","Test"] matches "Test" but not
              // "Service".
              if (!metadata.Targets[i].Contains(a_target))
              {
                continue;
              }

              var type = metadata.ServiceType[i];
              var name = metadata.Name[i];
              var scope = metadata.Scope[i];
              Logger.LogDebug("MEF", "[{0}] Registering {1} service '{2}' using '{3}'{4}.", null,
                a_target, scope.ToString().ToLower(), type, partType,
                string.IsNullOrEmpty(name) ? string.Empty : " as '" + name + "'");
              // For Global scope the MEF export value is created now and that single object is
              // registered. For any other scope only the part type is registered, and the
              // container builds instances itself.
              if (scope == Scope.Global)
              {
                ObjectBuilder.RegisterInstance(type, name, part.Item2.Value, scope);
              }
              else
              {
                ObjectBuilder.RegisterType(type, partType, name, scope);
              }
            }
          }
        }

        // The event fires only after every matching part has registered. If a handler throws, that
        // exception is wrapped in the catch below like any registration failure.
        OnServicesConfigured(a_target);
        Logger.LogInfo("MEF", "[{0}] Registration stage completed. All service implementations registered.", null, a_target);
      }
      catch (Exception ex)
      {
        // Any failure, including ones raised from MEF export creation, is rethrown with the
        // catalog attached. A single bad part therefore aborts the whole stage, and services
        // already registered stay registered.
        throw new ApplicationCompositionException(
          string.Format("Error initializing aplication {0} services.", a_target), ex, container.Catalog);
      }
    }

    /// <summary>
    /// Occurs when services configuration stage completes.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances")]
    static public event EventHandler<TargetEventArgs>? ServicesConfigured;
  }
}

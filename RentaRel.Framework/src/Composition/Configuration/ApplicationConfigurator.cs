using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

using RentaRel.Framework.Log;

namespace RentaRel.Framework.Composition.Configuration
{
  /// <summary>
  /// An agent responsible for configuration stage of the application initialization.
  /// </summary>
  /// <seealso cref="ApplicationServicesManager">ApplicationServicesManager</seealso>
  public sealed class ApplicationConfigurator : IDisposable
  {
    /// <summary>
    /// The field is static while instances are separate objects. Each Initialize call replaces the
    /// container seen by every instance, and Dispose on any instance clears it for all of them.
    /// </summary>
    static CompositionContainer? m_compositionContainer;
    private ApplicationConfigurator() { }

    /// <summary>
    /// Initializes the application composition container using the default directory catalog.
    /// </summary>
    /// <returns>An initialized <see cref="ApplicationConfigurator">instance</see> used to configure the composed modules.</returns>
    static public ApplicationConfigurator Initialize()
    {
      // The catalog callbacks raise the static PartsLoaded and PartsLoadingFailed events. Handlers
      // must therefore be attached before the catalog's Parts are first read.
      var catalog = new SafeDirectoryCatalog(OnPartsLoaded, OnPartsLoadingFailed);
      return new ApplicationConfigurator().InitializeInternal(catalog);
    }

    /// <summary>
    /// Initializes the application composition container with given composable parts catalog.
    /// </summary>
    /// <param name="a_catalog">Represents a catalog that enables querying of <see cref="ComposablePartDefinition" /> objects.</param>
    /// <param name="a_providers">An additional export provider(s) to be used by the <see cref="CompositionContainer"/> to resolve its imports.</param>
    /// <returns>An initialized <see cref="ApplicationConfigurator">instance</see> used to configure the composed modules.</returns>
    static public ApplicationConfigurator Initialize(ComposablePartCatalog a_catalog, params ExportProvider[] a_providers)
    {
      return new ApplicationConfigurator().InitializeInternal(a_catalog, a_providers);
    }

    /// <summary>
    /// Disposes the registered <see cref="ApplicationConfigurator" /> instance.
    /// </summary>
    static public void CleanUp()
    {
      // This disposes the instance most recently registered in ObjectBuilder by
      // InitializeInternal. It also disposes the shared composition container.
      ObjectBuilder.GetInstance<ApplicationConfigurator>().Dispose();
    }

    static private void OnPartsLoaded(string a_source, int a_parts) =>
      PartsLoaded?.Invoke(null, new ComposablePartsLoadingEventArgs(a_source, a_parts));

    static private void OnPartsLoadingFailed(string a_source, Exception a_exception) =>
      PartsLoadingFailed?.Invoke(null, new ComposablePartsLoadingEventArgs(a_source, a_exception));

    private ApplicationConfigurator InitializeInternal(ComposablePartCatalog a_catalog, params ExportProvider[] a_providers)
    {
      // The container is registered both as itself and as ICompositionService. The services
      // manager resolves it through ObjectBuilder to read the same exports.
      m_compositionContainer = new CompositionContainer(a_catalog, a_providers);
      ObjectBuilder.RegisterInstance(m_compositionContainer);
      ObjectBuilder.RegisterInstance<ICompositionService>(m_compositionContainer);
      // The configurator registers itself in ObjectBuilder, which is how CleanUp finds it later
      // without a stored reference.
      ObjectBuilder.RegisterInstance(this);
      return this;
    }

    /// <summary>
    /// Configures the specified target environment.
    /// </summary>
    /// <param name="a_target">A string that represents the host system environment for which the part metadata applies. 
    /// <note type="implementnotes">Only configurations exporting <see cref="ApplicationConfigurationMetadataBaseAttribute" /> with the same 
    /// target will be configured.</note>
    /// </param>
    /// <returns>An initialized <see cref="ApplicationConfigurator">instance</see> used to configure the composed modules.</returns>
    /// <exception cref="ApplicationCompositionException">Thrown if aplication configuration stage initialization fails.</exception>
    /// <remarks>
    ///   <para>
    /// This method implements the <em>configuration</em> stage of the application initialization process. 
    /// Its job is to find and register all the <see cref="IApplicationConfiguration" /> interfaces that the aplication
    /// composition container contains as exports.
    ///   </para>
    ///   <para>
    /// The configuration registration initialization is invoked by <see cref="ServiceHostBootstrapperBase.ConfigureApplication" />
    /// method at the application startup.
    ///   </para>
    /// </remarks>
    public ApplicationConfigurator Configure(string a_target)
    {
      // The query is deferred. Catalog loading and metadata filtering happen on first enumeration
      // inside the try block, so catalog load failures surface as ApplicationCompositionException.
      var configurations = m_compositionContainer.GetExports<IApplicationConfiguration, IApplicationConfigurationMetadata>()
        .Where(c => c.Metadata.Targets.Contains(a_target));
      try
      {
        Logger.LogInfo("MEF", "[{0}] Starting configuration stage.", null, a_target);
        foreach (var configuration in configurations)
        {
          // Reading Value creates the configuration part, which runs its constructor and imports.
          // Every matching configuration is instantiated once, and that same object is registered
          // for each of its types.
          var service = configuration.Value;
          if (configuration.Metadata.ConfigurationTypes == null || configuration.Metadata.ConfigurationTypes.Length == 0)
          {
            var type = service.GetType();
            Logger.LogDebug("MEF", "[{0}] Registering configuration '{1}'.", null, a_target, type);
            ObjectBuilder.RegisterInstance(type, service);
          }
          else
          {
            foreach (var type in configuration.Metadata.ConfigurationTypes)
            {
              Logger.LogDebug("MEF", "[{0}] Registering configuration '{1}' using '{2}'.", null, a_target, type, service.GetType());
              // Several interfaces from one configuration all map to the same instance. If two
              // configurations expose the same interface, the later registration overwrites the
              // earlier one according to ObjectBuilder.
              ObjectBuilder.RegisterInstance(type, service);
            }
          }
        }

        OnConfigured(a_target);
        Logger.LogInfo("MEF", "[{0}] Configuration stage completed. All configuration interfaces registered.", null, a_target);
      }
      catch (Exception ex)
      {
        throw new ApplicationCompositionException(
          string.Format("Error initializing aplication {0} configuration.", a_target), ex, m_compositionContainer.Catalog);
      }

      return this;
    }


    /// <summary>
    /// Occurs when configuration registration stage completes.
    /// </summary>
    public static event EventHandler<TargetEventArgs>? Configured;

    /// <summary>
    /// Occurs when all parts from a particular source have been successfully loaded.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances")]
    public static event EventHandler<ComposablePartsLoadingEventArgs>? PartsLoaded;

    /// <summary>
    /// Occurs when an exception thrown with at least one of the parts from a particular source failed to load.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances")]
    public static event EventHandler<ComposablePartsLoadingEventArgs>? PartsLoadingFailed;

    private void OnConfigured(string a_target) => Configured?.Invoke(null, new TargetEventArgs(a_target));

    /// <summary>
    /// Releases resources from several components this instance uses.
    /// </summary>
    public void Dispose()
    {
      // This uses the shared static container. A second Dispose call, or a Dispose before
      // Initialize, dereferences null here.
      m_compositionContainer.Dispose();
      m_compositionContainer = null;
    }
  }

  /// <summary>
  /// Provides arguments for directory catalog <see cref="SafeDirectoryCatalog.LoadingComposableParts">LoadingComposableParts</see> event.
  /// </summary>
  /// <seealso cref="ApplicationConfigurator.PartsLoaded">ApplicationConfigurator.PartsLoaded</seealso>
  /// <seealso cref="ApplicationConfigurator.PartsLoadingFailed">ApplicationConfigurator.PartsLoadingFailed</seealso>
  public class ComposablePartsLoadingEventArgs : EventArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ComposablePartsLoadingEventArgs" /> class.
    /// </summary>
    /// <param name="a_source">Source assembly name.</param>
    /// <param name="a_parts">Number of parts loaded.</param>
    public ComposablePartsLoadingEventArgs(string a_source, int a_parts)
    {
      Source = a_source;
      Parts = a_parts;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ComposablePartsLoadingEventArgs" /> class.
    /// </summary>
    /// <param name="a_source">Source assembly name.</param>
    /// <param name="a_exception">Failure exception.</param>
    public ComposablePartsLoadingEventArgs(string a_source, Exception a_exception) : this(a_source, 0) =>
      Exception = a_exception;

    /// <summary>
    /// Gets the source assembly name.
    /// </summary>
    public string Source { get; private set; }

    /// <summary>
    /// Gets the number of parts loaded.
    /// </summary>
    public int Parts { get; private set; }

    /// <summary>
    /// Gets the failure exception.
    /// </summary>
    public Exception? Exception { get; private set; }
  }

  /// <summary>
  /// Represents a catalog that enables querying of <see cref="ComposablePartDefinition" /> objects 
  /// found on all .dll and .exe files loacted in the application home directories.
  /// </summary>
  /// <seealso cref="ComposablePartCatalog" />
  public sealed class SafeDirectoryCatalog : ComposablePartCatalog
  {
    private readonly AggregateCatalog m_catalog;
    private readonly Action<string, int>? m_onPartsLoaded;
    private readonly Action<string, Exception>? m_onPartsLoadingFailed;
    /// <summary>
    /// Entries are keyed by exception message, so loader errors with identical text are recorded
    /// only once, through TryAdd.
    /// </summary>
    private readonly System.Collections.Concurrent.ConcurrentDictionary<string, Exception> m_loaderExceptions;
    private readonly System.Collections.Concurrent.ConcurrentBag<string> m_loaderFailures;
    private bool m_initialized;

    /// <summary>
    /// Initializes a new instance of the the <see cref="SafeDirectoryCatalog" /> class.
    /// </summary>
    public SafeDirectoryCatalog() : this(null, null) { }

    /// <summary>
    /// Initializes a new instance of the the <see cref="SafeDirectoryCatalog" /> class.
    /// </summary>
    /// <param name="a_onPartsLoaded">An event delegate to be invoked when loading composable parts from a particular assembly succeeds.</param>
    /// <param name="a_onPartsLoadingFailed">An event delegate to be invoked when an exception thrown with composable parts assembly catalog initialization.</param>
    public SafeDirectoryCatalog(Action<string, int>? a_onPartsLoaded, Action<string, Exception>? a_onPartsLoadingFailed)
    {
      m_onPartsLoaded = a_onPartsLoaded;
      m_onPartsLoadingFailed = a_onPartsLoadingFailed;
      m_loaderExceptions = new System.Collections.Concurrent.ConcurrentDictionary<string, Exception>();
      m_loaderFailures = new System.Collections.Concurrent.ConcurrentBag<string>();
      m_initialized = false;
      m_catalog = new AggregateCatalog();
    }

    /// <summary>
    /// Gets or sets the <see cref="IBlackListPolicy" /> used to filter composable parts assemblies that need to be loaded.
    /// </summary>
    public IBlackListPolicy? BlackListPolicy { get; set; }

    /// <summary>
    /// Gets the composable part definitions contained in the <see cref="ComposablePartCatalog" />.
    /// </summary>
    /// <returns>
    /// An <see cref="IQueryable{ComposableParts}" /> of <see cref="ComposablePartDefinition" />
    /// objects.
    /// </returns>
    /// <remarks>
    ///   <para>
    /// Loads all .dll and .exe files located in all directories the aplication probes for assemblies.
    /// This includes the current directory, the application base directory, all subdirectories of the application base directory,
    /// private binary path subdirectories (<see cref="AppDomainSetup.PrivateBinPathProbe" />) subdirectories and
    /// <see cref="AppDomainSetup.PrivateBinPath">additional private binary paths</see>.
    ///   </para>
    /// </remarks>
    /// <seealso cref="ComposablePartCatalog.Parts" />
    /// <seealso cref="AppDomainSetup.PrivateBinPathProbe" />
    /// <seealso cref="AppDomainSetup.PrivateBinPath" />
    /// <seealso cref="AppDomain.SetupInformation" />
    public override IQueryable<ComposablePartDefinition> Parts
    {
      get
      {
        // The first read of Parts performs the whole directory scan and assembly load. Later reads
        // return the aggregate built then, and files added afterwards are not seen.
        EnsureInitialized();
        return m_catalog.Parts;
      }
    }

    /// <summary>
    /// Gets a collection of exceptions associated with the <see cref="ReflectionTypeLoadException.LoaderExceptions">Loader exceptions</see> 
    /// that might have been reported upon the <see cref="Parts" /> load.
    /// </summary>
    /// <returns>
    /// An <see cref="IEnumerable{Exception}" />
    /// objects.
    /// </returns>
    /// <remarks>
    ///   <para>
    /// Loads all .dll and .exe files located in all directories the aplication probes for assemblies.
    /// This includes the current directory, the application base directory, all subdirectories of the application base directory,
    /// private binary path subdirectories (<see cref="AppDomainSetup.PrivateBinPathProbe" />) subdirectories and
    /// <see cref="AppDomainSetup.PrivateBinPath">additional private binary paths</see>.
    ///   </para>
    /// </remarks>
    /// <seealso cref="Parts" />
    /// <seealso cref="AppDomainSetup.PrivateBinPathProbe" />
    /// <seealso cref="AppDomainSetup.PrivateBinPath" />
    /// <seealso cref="AppDomain.SetupInformation" />
    public IEnumerable<Exception> LoaderExceptions => m_loaderExceptions.Values.AsEnumerable();

    /// <summary>
    /// Gets a collection of assembly names that failed to load upon the <see cref="Parts" /> load.
    /// </summary>
    /// <returns>
    /// An <see cref="IEnumerable{String}" />
    /// objects.
    /// </returns>
    /// <remarks>
    ///   <para>
    /// Loads all .dll and .exe files located in all directories the aplication probes for assemblies.
    /// This includes the current directory, the application base directory, all subdirectories of the application base directory,
    /// private binary path subdirectories (<see cref="AppDomainSetup.PrivateBinPathProbe" />) subdirectories and
    /// <see cref="AppDomainSetup.PrivateBinPath">additional private binary paths</see>.
    ///   </para>
    /// </remarks>
    /// <seealso cref="Parts" />
    /// <seealso cref="AppDomainSetup.PrivateBinPathProbe" />
    /// <seealso cref="AppDomainSetup.PrivateBinPath" />
    /// <seealso cref="AppDomain.SetupInformation" />
    public IEnumerable<string> LoaderFailures => m_loaderFailures.AsEnumerable();

    private void EnsureInitialized()
    {
      // Locking makes concurrent first readers wait for one scan, so no assembly is added to the
      // aggregate twice.
      lock (this)
      {
        if (m_initialized)
        {
          return;
        }

        var appDomain = AppDomain.CurrentDomain;
        var appDomainSetup = appDomain.SetupInformation;
        var baseDirectory = GetBaseDirectory(appDomainSetup);
        var searchDirectories = GetSearchDirectories(appDomainSetup, baseDirectory);
        // Paths are compared case-insensitively, so the same file reached through two search
        // directories counts once. Satellite *.resources assemblies and *.vshost.exe hosts are
        // never loaded.
        var loadedFiles = new HashSet<string>(
          searchDirectories
            .Where(Directory.Exists)
            .SelectMany(d => Directory.EnumerateFiles(d, "*.dll", SearchOption.TopDirectoryOnly))
            .Concat(searchDirectories
              .Where(Directory.Exists)
              .SelectMany(d => Directory.EnumerateFiles(d, "*.exe", SearchOption.TopDirectoryOnly)))
            .Where(f => !Path.GetFileNameWithoutExtension(f).EndsWith(".resources") && !f.EndsWith(".vshost.exe")),
          StringComparer.OrdinalIgnoreCase);

        // Duplicates must be resolved before blacklisting. The blacklist matches by file name
        // only, so it would remove every copy anyway, but the warning is wanted first.
        ProcessDupes(loadedFiles);

        var policy = BlackListPolicy;
        if (policy == null)
        {
          // This runs only when no policy was supplied. The shadow-copy directories, which were
          // removed from the search list, are added back so blacklist and exports files there are
          // still found. The scanned file list is already built and does not change.
          if (!string.IsNullOrEmpty(appDomainSetup.ShadowCopyDirectories))
          {
            searchDirectories.UnionWith(appDomainSetup.ShadowCopyDirectories.Split(new[] { ';' })
              .Concat(new[] { appDomain.BaseDirectory }));
          }

          policy = new TextFilesBlackListPolicy(searchDirectories);
        }

        policy.Filter(loadedFiles);

        foreach (var file in loadedFiles)
        {
          // Loading by simple name lets the runtime's normal probing choose the file. After
          // duplicate pruning, the name should point to the newest copy, although the runtime may
          // still bind elsewhere.
          string assmeblyName = Path.GetFileNameWithoutExtension(file);
          try
          {
            Assembly assembly = Assembly.Load(assmeblyName);
            var partCatalog = assembly.GetComposablePartCatalog();
            int partsCount = partCatalog.Parts.Count();
            // Assemblies without parts are left out of the aggregate. Generated-code assemblies
            // are not suggested for blacklisting.
            if (partsCount > 0)
            {
              Logger.LogDebug("MEF", "Loading {0}: {2} composable parts found.", null, partCatalog, assembly.FullName, partsCount);
              lock (m_catalog)
              {
                m_catalog.Catalogs.Add(partCatalog);
              }
            }
            else if (!assembly.GetCustomAttributes<System.CodeDom.Compiler.GeneratedCodeAttribute>().Any())
            {
              Logger.LogInfo("MEF", "Assembly catalog '{0}' does not contain any composable parts. {1}. It may shorten the application start time.", null,
                assembly.FullName, policy.GetAddToBlacklistHelpText(Path.GetFileName(file)));
            }

            // The loaded callback fires for every assembly that loads successfully, including ones
            // with zero parts.
            OnAssemblyCatalogLoaded(assmeblyName, partsCount);
          }
          catch (BadImageFormatException)
          {
            // this is fine - the assemblies in question are perfectly fine
          }
          catch (ReflectionTypeLoadException ex)
          {
            // Each loader exception is logged, but the assembly is recorded once as failed. Its
            // parts are not added, and scanning continues with the next file.
            foreach (var loadException in ex.LoaderExceptions)
            {
              m_loaderExceptions.TryAdd(loadException.Message, loadException);
              Logger.LogError("MEF", "Loading assembly catalog '{0}' failed. " + loadException.Message, loadException, assmeblyName);
            }

            m_loaderFailures.Add(assmeblyName);
            OnAssemblyCatalogLoadingFailed(assmeblyName, ex);
          }
          catch (IOException ex)
          {
            m_loaderExceptions.TryAdd(ex.Message, ex);
            Logger.LogError("MEF", "Loading assembly catalog '{0}' failed.", ex, assmeblyName);
            m_loaderFailures.Add(assmeblyName);
            OnAssemblyCatalogLoadingFailed(assmeblyName, ex);
          }
        }

        // The flag is set only after the loop completes. If a non-caught exception escapes, a
        // later read will rescan from scratch.
        m_initialized = true;
      }
    }

    private void OnAssemblyCatalogLoadingFailed(string a_assemblyName, Exception a_exception) =>
      m_onPartsLoadingFailed?.Invoke(a_assemblyName, a_exception);

    private void OnAssemblyCatalogLoaded(string a_assemblyName, int a_parts) =>
      m_onPartsLoaded?.Invoke(a_assemblyName, a_parts);

    private static string GetBaseDirectory(AppDomainSetup a_appDomainSetup)
    {
      // DynamicBase takes precedence over ApplicationBase when it is set.
      string baseDirectory = (a_appDomainSetup.DynamicBase ?? a_appDomainSetup.ApplicationBase)!;
      Logger.LogDebug("MEF", "Base application directory identified as '{0}'.", null, baseDirectory);

      return baseDirectory;
    }

    private static HashSet<string> GetSearchDirectories(AppDomainSetup a_appDomainSetup, string a_baseDirectory)
    {
      var searchDirectories = new HashSet<string>(GetAssemblySearchPaths(a_baseDirectory, a_appDomainSetup), StringComparer.OrdinalIgnoreCase);
      // remove shadow copy directories
      if (a_appDomainSetup.ShadowCopyFiles == "true")
      {
        // Shadow-copy entries are split by Path.PathSeparator here.
        searchDirectories.ExceptWith(a_appDomainSetup.ShadowCopyDirectories.Split(new[] { Path.PathSeparator }));
      }

      if (Logger.IsDebugEnabled())
      {
        Logger.LogDebug("MEF", "Creating aggregate catalog of the following directories: '{0}'.", null,
          string.Join(", ", searchDirectories));
      }

      return searchDirectories;
    }

    private static IEnumerable<string> GetAssemblySearchPaths(string a_baseDirectory, AppDomainSetup a_appDomainSetup)
    {
      // When DisallowApplicationBaseProbing is not set (the typical case), there are three places to search for DLLs:
      //    1.      The ApplicationBase
      //    2.      subdirectories of the ApplicationBase
      //    3.      the private binpath(s)
      //
      // When DisallowApplicationBaseProbing is set, no probing is done.
      if (!a_appDomainSetup.DisallowApplicationBaseProbing)
      {
        // When PrivateBinPathProbe is set, the base itself is not yielded. Instead every matching
        // subdirectory at any depth is.
        if (a_appDomainSetup.PrivateBinPathProbe == null)
        {
          yield return a_baseDirectory;
        }
        else
        {
          foreach (var runtimeSubDir in Directory.GetDirectories(a_baseDirectory, a_appDomainSetup.PrivateBinPathProbe, SearchOption.AllDirectories))
          {
            yield return runtimeSubDir;
          }
        }

        if (a_appDomainSetup.PrivateBinPath != null)
        {
          foreach (var path in a_appDomainSetup.PrivateBinPath.Split(new[] { Path.PathSeparator }))
          {
            var combinedPath = Path.Combine(a_appDomainSetup.ApplicationBase!, path);
            if (Directory.Exists(combinedPath))
            {
              yield return combinedPath;
            }
          }
        }

        // A missing configuration file ends the list after the private bin paths. Only the first
        // probing element's privatePath attribute from the configuration file is honoured.
        if (!File.Exists(a_appDomainSetup.ConfigurationFile))
        {
          yield break;
        }

        var privateProbingPath = XElement.Load(a_appDomainSetup.ConfigurationFile)
          .Descendants("runtime")
          .SelectMany(runtime => runtime.Elements(XName.Get("assemblyBinding", "urn:schemas-microsoft-com:asm.v1")),
            (runtime, assemblyBinding) => new { runtime, assemblyBinding })
          .SelectMany(a => a.assemblyBinding.Elements(XName.Get("probing", "urn:schemas-microsoft-com:asm.v1")),
            (a, probing) => probing)
          .FirstOrDefault()
          ?.Attribute("privatePath");

        if (privateProbingPath == null)
        {
          yield break;
        }

        foreach (var path in privateProbingPath.Value.Split(new[] { Path.PathSeparator }))
        {
          var combinedPath = Path.Combine(a_appDomainSetup.ApplicationBase!, path);
          if (Directory.Exists(combinedPath))
          {
            yield return combinedPath;
          }
        }
      }
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private static void ProcessDupes(HashSet<string> a_files)
    {
      // Grouping is by file name with the default comparer, so names differing only in case count
      // as different.
      var duplicates = a_files.Select(f => new { FullName = f, Name = Path.GetFileName(f), FullPath = f })
        .GroupBy(f => f.Name)
        .Where(g => g.Count() > 1)
        .ToList();

      foreach (var g in duplicates)
      {
        Logger.LogWarning("MEF", string.Format("Duplicate '{0}' found. Check the following directories: '",
          g.Key) + string.Join("', '", g.Select(f => Path.GetDirectoryName(f.FullPath))) + "'", null);
        // The newest file by last write time is kept and older copies are removed. For example,
        // with two copies of lib.dll, only the most recently written one stays.
        g.OrderByDescending(x => File.GetLastWriteTime(x.FullName)).Skip(1)
          .ToList().ForEach(f => a_files.Remove(f.FullName));
      }
    }
  }
}

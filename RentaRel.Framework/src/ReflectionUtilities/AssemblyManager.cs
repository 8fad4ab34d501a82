/*
 * Resolves assemblies for the current AppDomain by name and loads assemblies from registered
 * directories, optionally watching those directories for new or rewritten files. One instance,
 * created when the type is first used, hooks the domain's AssemblyResolve and AssemblyLoad events,
 * and every assembly the domain loads is cached by its simple name. A lookup runs the built-in
 * retrievers in order: the cache, then assemblies already in the domain, then the name read as a
 * file path. Any custom retrievers run after those, and AssemblyLoaded is raised for whatever the
 * lookup returns. Each registered directory is an AssemblySource that scans *.dll and *.exe files
 * through the manager's LoadFromFile. When dynamic loading is enabled, the source also owns a
 * FileSystemWatcher that loads files as they appear.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace RentaRel.Framework.ReflectionUtilities
{
    /// <summary>
    /// Enables dynamic loading and code discovery via inscpection of directories.
    /// The recomended way to use it is to register the event handler (that is CurrentDomain.AssemblyResolve += new ResolveEventHandler(YourMethod);)
    /// which will return null when given assembly cannot be located but allow you thou to implement your own logic for returning the assembly based on
    /// given parameters.
    /// Sample code:
    /// <code>
    /// Assembly SomeHandlerMethod(object sender, ResolveEventArgs args)
    /// {
    ///     return AssemblyManager.Instance.GetAssembly(args.Name);
    /// }
    /// </code>
    /// </summary>
    public class AssemblyManager : IDisposable
    {
        #region construction / destruction

        /// <summary>
        /// Retriever order sets lookup priority: the cache answers first, then the domain scan, and
        /// only then is the requested string tried as a file path. After these subscriptions, every
        /// failed resolution in the domain is routed to GetAssembly.
        /// </summary>
        private AssemblyManager()
        {
            m_builtInRetrivalMethods.Add(LoadFromCache);
            m_builtInRetrivalMethods.Add(FindInDomainAssemblies);
            m_builtInRetrivalMethods.Add(LoadFromFile);
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.AssemblyLoad += CurrentDomain_AssemblyLoad;
        }

        /// <summary>
        /// Passes false, and Dispose(false) does no work, so watchers are released only through an
        /// explicit Dispose call.
        /// </summary>
        ~AssemblyManager()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Initialized with the type, so the constructor's domain hooks are in place from the first
        /// access to Instance.
        /// </summary>
        private static AssemblyManager Sm_instance = new AssemblyManager();

        #region inner class
        /// <summary>
        /// Represents single directory with assemblies.
        /// </summary>
        private class AssemblySource : IDisposable
        {
            /// <summary>
            /// Throws DirectoryNotFoundException, so a source never refers to a directory that was
            /// missing when it was built.
            /// </summary>
            public AssemblySource(string a_directory)
            {
                m_directory = new DirectoryInfo(a_directory);
                if (!m_directory.Exists)
                    throw new DirectoryNotFoundException(a_directory);
            }

            /// <summary>
            /// Options is assigned after the existence check, so with DynamicLoadingEnabled the
            /// watcher is already running when the constructor returns, before any initial scan.
            /// </summary>
            public AssemblySource(string a_directory, AssemblyLoadingOption a_options)
                : this(a_directory)
            {
                Options = a_options;
            }

            public DirectoryInfo Directory { get { return m_directory; } }

            public bool DynamicLoadingEnabled { get { return CheckOption(m_options, AssemblyLoadingOption.DynamicLoadingEnabled); } }

            public bool SubdirectoriesIncluded { get { return CheckOption(m_options, AssemblyLoadingOption.IncludeSubdirectories); } }

            public AssemblyLoadingOption Options
            {
                get { return m_options; }
                set { m_options = value; UpdateOptions(m_options); }
            }

            /// <summary>
            /// Disabled disposes the watcher, and Enabled creates one or only updates
            /// IncludeSubdirectories on the existing one. With neither flag the watcher is left as
            /// it was. Example: going from Enabled|IncludeSubdirectories to Enabled keeps the same
            /// watcher and turns subdirectory events off.
            /// </summary>
            private void UpdateOptions(AssemblyLoadingOption a_options)
            {
                // The two flags together are contradictory and are rejected before the watcher is
                // touched.
                if (CheckOption(a_options, AssemblyLoadingOption.DynamicLoadingDisabled)
                    && CheckOption(a_options, AssemblyLoadingOption.DynamicLoadingEnabled))
                    throw new ArgumentException("No można ustawić opcji dynamicznego ładowania assemblies jednocześnie na włączone i wyłączone.", "a_options");

                if (CheckOption(a_options, AssemblyLoadingOption.DynamicLoadingDisabled))
                {
                    if (m_watcher != null)
                    {
                        // Stops events before the watcher is disposed and dropped; a later Enabled
                        // option creates a fresh one.
                        m_watcher.EnableRaisingEvents = false;
                        m_watcher.Dispose();
                        m_watcher = null;
                    }
                }
                else if (CheckOption(a_options, AssemblyLoadingOption.DynamicLoadingEnabled))
                {
                    if (m_watcher == null)
                        m_watcher = CreateWatcher(Directory.FullName, a_options);
                    else
                        m_watcher.IncludeSubdirectories = CheckOption(a_options, AssemblyLoadingOption.IncludeSubdirectories);
                }
            }

            #region IDisposable Members
            /// <summary>
            /// Releases only the watcher; assemblies already loaded stay in the domain and in the
            /// manager's cache.
            /// </summary>
            public void Dispose()
            {
                if (m_watcher != null)
                {
                    m_watcher.Dispose();
                    m_watcher = null;
                }
                GC.SuppressFinalize(this);
            }
            #endregion

            /// <summary>
            /// No Filter is set, so every file in the watched tree can raise events, and the
            /// handlers decide by extension what to load. NotifyFilter is narrowed to LastWrite
            /// after raising has been enabled.
            /// </summary>
            private FileSystemWatcher CreateWatcher(string a_directoryPath, AssemblyLoadingOption a_options)
            {
                if (!System.IO.Directory.Exists(a_directoryPath))
                    throw new DirectoryNotFoundException(a_directoryPath);

                FileSystemWatcher watcher = new FileSystemWatcher(a_directoryPath)
                {
                    IncludeSubdirectories = CheckOption(a_options, AssemblyLoadingOption.IncludeSubdirectories),
                    EnableRaisingEvents = true
                };

                watcher.Created += OnFileCreated;
                watcher.Changed += OnFileChanged;
                watcher.Error += OnError;
                watcher.NotifyFilter = NotifyFilters.LastWrite;
                return watcher;
            }

            private void OnError(object a_sender, ErrorEventArgs a_args)
            {
                a_args.GetException();
            }

            /// <summary>
            /// Only Changed events act; every other change type falls into an empty case. After the
            /// wait, a directory path is scanned recursively when the sender watches
            /// subdirectories, and a file with a dll or exe extension is loaded by the manager.
            /// </summary>
            private void OnFileChanged(object a_sender, FileSystemEventArgs a_args)
            {
                switch (a_args.ChangeType)
                {
                    case WatcherChangeTypes.Changed:
                        //if there are new subdirectories appended or we changed a file then load the new assemblies
                        m_watcher.WaitForChanged(WatcherChangeTypes.Changed, 1000);
                        if (System.IO.Directory.Exists(a_args.FullPath) && ((FileSystemWatcher)a_sender).IncludeSubdirectories)
                            LoadAssembliesFromDirectory(a_args.FullPath, true);
                        else if (File.Exists(a_args.FullPath))
                        {
                            // GetExtension includes the dot and EndsWith ignores case, so
                            // "Plugin.DLL" gives ".DLL" and is loaded, while "notes.txt" is
                            // skipped. A file that fails to load as an assembly makes LoadFromFile
                            // return null.
                            if (Path.GetExtension(a_args.FullPath).EndsWith("dll", StringComparison.OrdinalIgnoreCase)
                                || Path.GetExtension(a_args.FullPath).EndsWith("exe", StringComparison.OrdinalIgnoreCase))
                                AssemblyManager.Instance.LoadFromFile(a_args.FullPath);
                        }
                        break;
                    case WatcherChangeTypes.Created:
                        break;
                    case WatcherChangeTypes.Deleted:
                        break;
                    case WatcherChangeTypes.Created | WatcherChangeTypes.Deleted:
                        break;
                    case WatcherChangeTypes.Renamed:
                        break;
                    default:
                        break;
                }
            }

            private void OnFileCreated(object a_sender, FileSystemEventArgs a_args)
            {
                if (a_args.ChangeType == WatcherChangeTypes.Created)
                {
                    // Blocks the event thread until another Created event arrives or 1000 ms pass,
                    // so the path is inspected only after that delay; the rest mirrors
                    // OnFileChanged.
                    m_watcher.WaitForChanged(WatcherChangeTypes.Created, 1000);
                    if (System.IO.Directory.Exists(a_args.FullPath) && ((FileSystemWatcher)a_sender).IncludeSubdirectories)
                        LoadAssembliesFromDirectory(a_args.FullPath, true);
                    else if (File.Exists(a_args.FullPath))
                    {
                        if (Path.GetExtension(a_args.FullPath).EndsWith("dll", StringComparison.OrdinalIgnoreCase)
                            || Path.GetExtension(a_args.FullPath).EndsWith("exe", StringComparison.OrdinalIgnoreCase))
                            AssemblyManager.Instance.LoadFromFile(a_args.FullPath);
                    }
                }
            }

            /// <summary>
            /// Initial scan using the source's own subdirectory flag; the watcher reports only
            /// later changes.
            /// </summary>
            public void LoadAssemblies()
            {
                LoadAssembliesFromDirectory(Directory.FullName, SubdirectoriesIncluded);
            }

            /// <summary>
            /// Loads every *.dll and then every *.exe through the manager, so each file reaches the
            /// cache and the path map. The recursion depth follows the directory tree. A
            /// subdirectory deleted between listing and recursion raises
            /// DirectoryNotFoundException.
            /// </summary>
            private void LoadAssembliesFromDirectory(string a_directoryPath, bool a_lookInSubdirectories)
            {
                if (!System.IO.Directory.Exists(a_directoryPath))
                    throw new DirectoryNotFoundException(a_directoryPath);

                foreach (string assemmblyPath in System.IO.Directory.GetFiles(a_directoryPath, "*.dll"))
                    AssemblyManager.Instance.LoadFromFile(assemmblyPath);

                foreach (string assemmblyPath in System.IO.Directory.GetFiles(a_directoryPath, "*.exe"))
                    AssemblyManager.Instance.LoadFromFile(assemmblyPath);

                if (a_lookInSubdirectories)
                    foreach (string directory in System.IO.Directory.GetDirectories(a_directoryPath))
                        LoadAssembliesFromDirectory(directory, a_lookInSubdirectories);
            }

            private DirectoryInfo m_directory;
            private AssemblyLoadingOption m_options;
            /// <summary>
            /// Null whenever dynamic loading is off; only UpdateOptions and Dispose create or
            /// release it.
            /// </summary>
            private FileSystemWatcher m_watcher;
        }
        #endregion
        /// <summary>
        /// Keyed by simple name, so two versions of one assembly share an entry, and the last one
        /// added wins.
        /// </summary>
        private Dictionary<string, Assembly> m_assembliesCache = new Dictionary<string, Assembly>();
        // used to load assemblies faster this way as in this case there is no need to check if previous assemblies
        // contain name we are looking for
        private Dictionary<string, string> m_assembliesPaths = new Dictionary<string, string>();
        /// <summary>
        /// Registered sources keyed by full directory path; DoIMonitorThisDirectoryAlready compares
        /// these keys by prefix.
        /// </summary>
        private Dictionary<string, AssemblySource> m_watchers = new Dictionary<string, AssemblySource>();
        /// <summary>
        /// Filled once in the constructor; list order is lookup order.
        /// </summary>
        private List<AssemblyRetriverMethod> m_builtInRetrivalMethods = new List<AssemblyRetriverMethod>();
        /// <summary>
        /// Consulted in registration order, and only after every built-in retriever has returned
        /// null.
        /// </summary>
        private List<AssemblyRetriverMethod> m_customRetrivalMethods = new List<AssemblyRetriverMethod>();



        #region properties
        /// <summary>
        /// Returns current instance of the class.
        /// </summary>
        public static AssemblyManager Instance { get { return Sm_instance; } }
        #endregion

        #region events
        /// <summary>
        /// Fired whenever assembly is loaded into AppDomain regardles
        /// whether it was registered directory via functions AddAssemblySource 
        /// or it was loaded as a result of accessing some class in it.
        /// </summary>
        public event EventHandler<AssemblyLoadEventArgs> AssemblyLoaded;
        #endregion

        #region methods
        /// <summary>
        /// Adds directory with assemblies to the list of local directories.
        /// </summary>
        /// <param name="a_directoryPath">Full path to the directory.</param>
        /// <param name="a_options">Additional options for the assemblies loading.</param>
        public void AddAssembliesSourceDirectory(string a_directoryPath, AssemblyLoadingOption a_options)
        {
            // Normalizes to a full path, so the duplicate check compares the same form that is
            // used as dictionary keys.
            bool subdirectories = CheckOption(a_options, AssemblyLoadingOption.IncludeSubdirectories);
            string directoryPath = new DirectoryInfo(a_directoryPath).FullName;
            // Returns early when this path, or an ancestor that includes subdirectories, is
            // already registered. As a side effect, descendants of a new subdirectory-including
            // source are dropped from m_watchers.
            if (DoIMonitorThisDirectoryAlready(directoryPath, subdirectories))
                return;


            // Throws DirectoryNotFoundException for a missing directory before anything is
            // registered.
            AssemblySource source = new AssemblySource(a_directoryPath, a_options);
            lock (m_watchers)
            {
                m_watchers.Add(source.Directory.FullName, source);
            }
            // The initial scan runs outside the lock; files that fail to load as assemblies are
            // skipped by LoadFromFile.
            source.LoadAssemblies();
            // Reapplies the options after the scan. The constructor has already created any
            // watcher, so this only refreshes IncludeSubdirectories.
            source.Options = a_options;
        }
        /// <summary>
        /// Adds custom assembly retriving method.
        /// </summary>
        /// <param name="a_delegate"></param>
        public void AddCustomAssemblyRetriver(AssemblyRetriverMethod a_delegate)
        {
            lock (m_customRetrivalMethods)
            {
                m_customRetrivalMethods.Add(a_delegate);
            }

        }

        /// <summary>
        /// Changes options for already registered directory.
        /// </summary>
        /// <param name="a_directoryPath">Full path to the exsiting directory.</param>
        /// <param name="a_options">New assemblies loading options.</param>
        public void ChangeAssembliesSourceOptions(string a_directoryPath, AssemblyLoadingOption a_options)
        {
            lock (m_watchers)
            {
                AssemblySource source;
                // The key must match the registered full path exactly. A directory covered only
                // through a subdirectory-including parent is not found and raises
                // ArgumentOutOfRangeException.
                if (!m_watchers.TryGetValue(Path.GetFullPath(a_directoryPath), out source))
                    throw new ArgumentOutOfRangeException(string.Format("Podany katalog '{0}' nie istnieje w dostępnych źródłach assemblies.", a_directoryPath));

                source.Options = a_options;
            }
        }

        public string GetAssemblyLocation(AssemblyName a_assemblyName)
        {
            string location;
            if (m_assembliesPaths.TryGetValue(a_assemblyName.Name, out location))
                return location;

            Assembly assembly = GetAssembly(a_assemblyName.Name);

            if (assembly != null)
                return assembly.CodeBase.Replace(@"file:///", string.Empty);

            return null;
        }

        public string GetAssemblyLocation(string a_assemblyName)
        {
            // TryGetAssemblyName either returns a name or throws, so a parse failure surfaces here
            // as an exception.
            AssemblyName assemblyName = TryGetAssemblyName(a_assemblyName);
            return GetAssemblyLocation(assemblyName);
        }

        /// <summary>
        /// Disposing the sources stops their watchers; the cleared cache is refilled by later
        /// domain loads and lookups.
        /// </summary>
        private void Dispose(bool a_bisposing)
        {
            if (a_bisposing)
            {
                foreach (AssemblySource source in m_watchers.Values)
                {
                    source.Dispose();
                }

                lock (this)
                {
                    m_watchers.Clear();
                    m_assembliesCache.Clear();
                }
            }
        }

        #region helpers
        /// <summary>
        /// Overwrites an existing entry with the same simple name, so the cache returns the most
        /// recently added assembly for that name.
        /// </summary>
        private void AddAssemblyToCache(Assembly a_assembly)
        {
            lock (m_assembliesCache)
            {
                AssemblyName assenblyName = a_assembly.GetName();
                if (m_assembliesCache.ContainsKey(assenblyName.Name))
                    m_assembliesCache[assenblyName.Name] = a_assembly;
                else
                    m_assembliesCache.Add(assenblyName.Name, a_assembly);
            }
        }

        /// <summary>
        /// True only when every bit of a_checkAgainst is also set in a_optionsWeCheck.
        /// </summary>
        private static bool CheckOption(AssemblyLoadingOption a_optionsWeCheck, AssemblyLoadingOption a_checkAgainst)
        {
            return (a_optionsWeCheck & a_checkAgainst) == a_checkAgainst;
        }

        /// <summary>
        /// Caches every assembly the domain loads, including ones loaded by other code, so later
        /// lookups by simple name hit the cache.
        /// </summary>
        private void CurrentDomain_AssemblyLoad(object a_sender, AssemblyLoadEventArgs a_args)
        {
            AddAssemblyToCache(a_args.LoadedAssembly);
        }

        /// <summary>
        /// A null result leaves resolution to other handlers or to the runtime's normal failure.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object a_sender, ResolveEventArgs a_args)
        {
            return GetAssembly(a_args.Name);
        }

        /// <summary>
        /// Returns true when the path is registered, or lies under exactly one registered source
        /// that includes subdirectories. More than one such ancestor counts as inconsistent state
        /// and throws. When the new source includes subdirectories, registered descendants are
        /// removed so that the parent covers them. Comparisons are ordinal, so paths that differ
        /// only in case count as different directories.
        /// </summary>
        private bool DoIMonitorThisDirectoryAlready(string a_directoryPath, bool a_monitorSubdirectories)
        {
            lock (m_watchers)
            {
                List<string> kyesToRemove = new List<string>();
                List<string> parentDirList = new List<string>();

                foreach (KeyValuePair<string, AssemblySource> pair in m_watchers)
                {
                    if (pair.Key == a_directoryPath)
                        return true;
                    // Appending the separator keeps siblings apart: "C:\libs\plugins" lies under
                    // "C:\libs", but "C:\libs2" does not.
                    if (a_directoryPath.StartsWith(pair.Key.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                    {
                        if (pair.Value.SubdirectoriesIncluded)
                            parentDirList.Add(pair.Key);
                    }
                    else if (pair.Key.StartsWith(a_directoryPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal)
                            & a_monitorSubdirectories)
                        kyesToRemove.Add(pair.Key);
                }


                if (parentDirList.Count > 0)
                {
                    if (parentDirList.Count == 1)
                        return true;
                    else
                        throw new ApplicationException("Wystapiła niespójność w liście monitorów katalogów z assemblies.");
                }

                if (kyesToRemove.Count > 0)
                {
                    foreach (string key in kyesToRemove)
                    {
                        // Removal happens after the loop, so the enumeration of m_watchers stays
                        // valid.
                        m_watchers.Remove(key);
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Matches on simple name only, ignoring version, culture and key, and caches the first
        /// domain assembly with that name.
        /// </summary>
        private Assembly FindInDomainAssemblies(string a_assemblyName)
        {
            AssemblyName assemblyName = TryGetAssemblyName(a_assemblyName);

            // first, let's check if assembly has already been loaded into AppDomain
            foreach (Assembly domainAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (domainAssembly.GetName().Name == assemblyName.Name)
                {
                    AddAssemblyToCache(domainAssembly);
                    return domainAssembly;
                }
            }
            return null;
        }

        /// <summary>
        /// Retrives assembly object given the assembly name string.
        /// The assembly name can be simple (like "SomePrivateAssembly"), or complex,
        /// like "SystemDataAssembly Version=2.1.1.0, Culture=neutral, PublicKeyToken=AA123B3124FF22A1"
        /// </summary>
        /// <param name="a_assembly">Assembly name to retive.</param>
        /// <returns>Assembly object or null if assembly cannot be found. </returns>
        public Assembly GetAssembly(string a_assembly)
        {
            // Declared outside the try, so the finally block sees whichever assembly a return
            // statement produced.
            Assembly assembly = null;

            try
            {

                //1. Check Smart cache
                foreach (AssemblyRetriverMethod builtInMethod in m_builtInRetrivalMethods)
                {
                    assembly = builtInMethod(a_assembly);
                    if (assembly != null)
                        return assembly;
                }

                //2. Allow user to acquire assembly their own way. 
                foreach (AssemblyRetriverMethod del in m_customRetrivalMethods)
                {
                    assembly = del(a_assembly);
                    if (assembly != null)
                    {
                        // Custom results are cached, so the next lookup for the same name is
                        // answered by LoadFromCache.
                        AddAssemblyToCache(assembly);
                        return assembly;
                    }
                }
                return assembly;
            }
            finally
            {
                // Raised for every non-null result, cache hits included, so subscribers can see
                // the same assembly many times.
                if (assembly != null)
                {
                    OnAssemblyLoaded(assembly);
                }
            }
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// A miss leaves assembly null, which GetAssembly treats as a signal to try the next
        /// retriever.
        /// </summary>
        private Assembly LoadFromCache(AssemblyName a_assemblyName)
        {
            lock (m_assembliesCache)
            {
                Assembly assembly;
                m_assembliesCache.TryGetValue(a_assemblyName.Name, out assembly);
                return assembly;
            }
        }

        private Assembly LoadFromCache(string a_assemblyName)
        {
            AssemblyName assemblyName = TryGetAssemblyName(a_assemblyName);
            return LoadFromCache(assemblyName);
        }

        /// <summary>
        /// Loads from the file's bytes, so the loaded assembly carries no file location.
        /// m_assembliesPaths therefore records the path for GetAssemblyLocation. Bad images and I/O
        /// errors give null so the lookup can continue; other exceptions propagate.
        /// </summary>
        private Assembly LoadFromFile(string a_assemblyPath)
        {
            FileInfo fileInfo = new FileInfo(a_assemblyPath);

            if (fileInfo.Exists)
            {
                Assembly assembly = null;

                try
                {
                    assembly = Assembly.Load(File.ReadAllBytes(a_assemblyPath));
                }
                catch (BadImageFormatException)
                {
                    return null;
                }
                catch (IOException)
                {
                    return null;
                }
                AddAssemblyToCache(assembly);

                AssemblyName assemblyName = assembly.GetName();
                lock (m_assembliesPaths)
                {
                    // The first path for a name is kept here, while the cache keeps the latest
                    // assembly, so the two maps can point at different files for one name.
                    if (!m_assembliesPaths.ContainsKey(assemblyName.Name))
                        m_assembliesPaths.Add(assemblyName.Name, fileInfo.FullName);
                }
                return assembly;

            }
            return null;
        }

        /// <summary>
        /// Runs subscribers synchronously on the caller's thread, which may be inside the domain's
        /// AssemblyResolve callback.
        /// </summary>
        private void OnAssemblyLoaded(Assembly a_assembly)
        {
            if (AssemblyLoaded != null)
            {
                AssemblyLoadEventArgs args = new AssemblyLoadEventArgs(a_assembly);
                AssemblyLoaded(this, args);
            }
        }

        /// <summary>
        /// An existing file path yields the name stored in that file; anything else is parsed as a
        /// display name. The catch repeats the file-based call. A string that is neither a readable
        /// assembly file nor a valid display name therefore ends in the exception from
        /// GetAssemblyName.
        /// </summary>
        private static AssemblyName TryGetAssemblyName(string a_assembly)
        {
            try
            {
                if (File.Exists(a_assembly))
                    return AssemblyName.GetAssemblyName(a_assembly);
                else
                    return new AssemblyName(a_assembly);
            }
            catch (Exception )
            {
                return AssemblyName.GetAssemblyName(a_assembly);
            }
        }
        #endregion
    }
}

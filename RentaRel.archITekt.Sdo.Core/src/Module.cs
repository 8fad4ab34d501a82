/*
 * Sets up the SDO engine once per process, unless the process is the architekt executable. It
 * first loads plugin assemblies listed in configuration, then scans every loaded assembly whose
 * name contains "sdo" for concrete ISdoTypeDefinition classes. These are combined with the
 * built-in definitions into a new SdoSystem that also keeps the loaders, runners and aggregates
 * already in SdoEngine.Registry. The availability flag is set only after all of this succeeds, so
 * a failed call leaves it false and a later Init runs the whole setup again.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using System.Diagnostics;
using RentaRel.archITekt.Sdo.Core.Blocks;
using RentaRel.archITekt.Sdo.Core.Transformations;
using RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode;
using RentaRel.archITekt.Sdo.Core.Transformations.Mappings;

namespace RentaRel.archITekt.Sdo.Core
{
    public static class Module
    {
        public static void Init()
        {
            // The file-name comparison is lower-cased, so any casing of the executable name skips
            // initialization.
            if (Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName).ToLower() == "architekt") return;

            if (SdoEngine.IsAvailable) return;
            // The setting is a semicolon-separated list of assembly names; surrounding spaces and
            // empty entries are ignored.
            var sdoPlugins = ConfigurationManager.AppSettings["SDO.Plugins"];
            if (!string.IsNullOrEmpty(sdoPlugins))
            {
                var assemblies = sdoPlugins.Split(';').Select(i => i.Trim());
                foreach (var asmName in assemblies.Where(i => !string.IsNullOrEmpty(i)))
                {
                    // Plugins must be loaded before the scan below, which only sees assemblies
                    // already in the current AppDomain.
                    Assembly.Load(asmName);
                }
            }

            // Only the exact lower-case string "true" turns on source emission; any other value,
            // or a missing setting, uses the defaults.
            var withSourceCode = ConfigurationManager.AppSettings["SDO.CSharp.EmitSource"] == "true"
                ? CSharpOptions.EmitSource
                : CSharpOptions.Default;
            var builtInSdos = new ISdoTypeDefinition[]
            {
                new CSharpSdo(withSourceCode),
                new MappingSdo(),
                new DecisionTableSdo(),
            };

            // Built-in types are excluded from the scan so that they are not instantiated a second
            // time with a parameterless constructor, which would drop the options given to
            // CSharpSdo.
            var builtInTypes = builtInSdos.Select(i => i.GetType()).ToArray();
            var externalSdos = AppDomain.CurrentDomain.GetAssemblies()
                .Where(FilterAsm)
                .SelectMany(i => i.GetTypes())
                .Where(i => i.IsClass && !i.IsAbstract && SdoType.IsAssignableFrom(i))
                .Where(i => !builtInTypes.Contains(i))
                .Where(i => i.GetConstructors().Any(ctor => ctor.IsPublic && ctor.GetParameters().Length == 0))
                .Select(Activator.CreateInstance)
                .Cast<ISdoTypeDefinition>()
                .ToList();

            var existingRegistry = SdoEngine.Registry;
            // Loaders, runners and external aggregates from the existing registry are copied into
            // the new system so that they are kept.
            var instance = SdoSystem.Create(new SdoSystemOptions(
                _VSDependent.VersionServerFileProvider.Factory, 
                builtInSdos.Concat(externalSdos))
            {
                AdditionalLoaders = existingRegistry.Loaders.ToList(),
                AdditionalRunners = existingRegistry.RuntimeDefinitions.ToList(),
                ExternalAggregates = existingRegistry.AggregatesSource.ToList()
            });

            // The Resolver value is discarded; only reading the property matters, before the
            // runtime dependencies are set up.
            var _ = instance.Resolver;
            VtsBlockRuntimeDependencies.Setup(instance.RuntimeBuilder, instance.AllAggregates);

            SdoEngine.IsAvailable = true;
        }

        static readonly Type SdoType = typeof(ISdoTypeDefinition);

        /// <summary>
        /// Dynamic assemblies are skipped, and the name match is a case-insensitive substring test,
        /// so "MySdoPlugin" qualifies.
        /// </summary>
        private static bool FilterAsm(Assembly arg)
        {
            if (arg.IsDynamic) return false;
            var name = arg.GetName();
            if (name.Name.IndexOf("sdo", StringComparison.OrdinalIgnoreCase) < 0) return false;
            return true;
        }
    }
}

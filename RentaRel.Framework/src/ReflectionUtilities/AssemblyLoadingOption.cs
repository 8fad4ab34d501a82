/*
 * Flags for loading assemblies; IncludeSubdirectories (4) can be combined with either of the other
 * values.
 */
using System;

namespace RentaRel.Framework.ReflectionUtilities {
	[Flags]
    public enum AssemblyLoadingOption {
        DynamicLoadingDisabled = 1,
        DynamicLoadingEnabled = 2,
        IncludeSubdirectories = 4
    }
}

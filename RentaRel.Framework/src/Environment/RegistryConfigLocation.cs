/*
 * Registry location for configuration: current user (0) or local machine (1).
 */
using RentaRel.Framework.Collections;
using RentaRel.Framework.Composition;
using RentaRel.Framework.ComponentModel.DynamicAttributes;
using RentaRel.Framework.Utility.Registry;

namespace RentaRel.Framework.Environment {
	public enum RegistryConfigLocation {
		CurrentUser,
		LocalMachine,
	}
}

/*
 * File system rights to check: read is 1 and write is 2.
 */
using System;

namespace RentaRel.Framework.Environment.Diagnostics.Impl {
	public enum FileSystemRightsToCheck {
		CheckRead = 1,
		CheckWrite = 2
	}
}

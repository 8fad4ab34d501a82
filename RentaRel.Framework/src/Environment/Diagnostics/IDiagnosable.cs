/*
 * Defines a status scale from Ok to Error, objects that return diagnostic results, and factories
 * that create such objects for an integer level.
 */
using System;
using System.Collections.Generic;

using RentaRel.Framework.Collections;
using RentaRel.Framework.ReflectionUtilities;

namespace RentaRel.Framework.Environment.Diagnostics {
	public enum DiagnosticStatus {
		Ok = 0,
		Warning = 1,
		Error = 2
	}

	public interface IDiagnosable {
		IEnumerable<DiagnosticResult> Diagnose();
	}

	public interface IDiagnosableFactory {
		IEnumerable<IDiagnosable> Create( int a_level );
	}
}

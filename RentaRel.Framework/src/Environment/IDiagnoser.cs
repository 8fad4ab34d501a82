/*
 * Declares two flag enums and the diagnoser contract, which holds a list of diagnosable factories
 * and runs diagnostics through them, with exception callbacks, progress callbacks, an optional
 * formatter and a level that defaults to 10.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RentaRel.Framework.Environment {
	[Flags]
	public enum ImplicitUseKindFlags {
		/// <summary>
		/// Equals 7, the three lowest flags combined; C# allows it to be declared before the
		/// members it uses.
		/// </summary>
		Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
		Access = 1,
		Assign = 2,
		InstantiatedWithFixedConstructorSignature = 4,
		InstantiatedNoFixedConstructorSignature = 8,
	}

	[Flags]
	public enum ImplicitUseTargetFlags {
		Default = Itself,
		Itself = 1,
		Members = 2,
		/// <summary>
		/// Equals 3, so both Itself and Members are set.
		/// </summary>
		WithMembers = Itself | Members,
	}
}

namespace RentaRel.Framework.Environment.Diagnostics {
	public interface IDiagnoser {
		ReadOnlyCollection<IDiagnosableFactory> Factories { get; }
		void AddFactory(IDiagnosableFactory a_factory);
		void AddFactory( Func<int, IDiagnosable> a_factory );
		void AddFactories( IEnumerable<IDiagnosableFactory> a_factories );
		IEnumerable<DiagnosticResult> Run( Action<Exception> a_exceptionHandler, int a_level = 10 );
		IEnumerable<DiagnosticResult> Run( Action<Exception> a_exceptionHandler, Action<int, int, string> a_partOfDiagnosticFinished, int a_level = 10 );
		IEnumerable<DiagnosticResult> Run( IDiagnosticResultFormatter a_formatter, Action<Exception> a_exceptionHandler, Action<int,int,string> a_partOfDiagnosticFinished, int a_level = 10);
		IEnumerable<DiagnosticResult> Run( IDiagnosableFactory a_factory, int a_level = 10 );
		void RemoveFactory(IDiagnosableFactory a_factory);
	}
}

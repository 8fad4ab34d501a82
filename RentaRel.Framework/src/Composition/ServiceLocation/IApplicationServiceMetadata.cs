/*
 * Service metadata in which every member is an array, with Targets an array of string arrays.
 */
using System;

namespace RentaRel.Framework.Composition.ServiceLocation {
	public interface IApplicationServiceMetadata {
		string[][] Targets { get; }
		Type[] ServiceType { get; }
		string[] Name { get; }
		Scope[] Scope { get; }
	}
}

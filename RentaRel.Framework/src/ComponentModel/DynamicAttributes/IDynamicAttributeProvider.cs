/*
 * Contract for yielding attributes computed from a given container object.
 */
using System;
using System.Collections.Generic;

namespace RentaRel.Framework.ComponentModel.DynamicAttributes {
	public interface IDynamicAttributeProvider {
		IEnumerable<Attribute> Evaluate( object a_container );
	}
}

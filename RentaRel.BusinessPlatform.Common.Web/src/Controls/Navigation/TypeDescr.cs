/*
 * Caches the reflection handles needed to create a control type: its public parameterless
 * constructor and its non-public instance EnsureChildControls method.
 */
using System;
using System.Reflection;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.Navigation
{
	public class TypeDescr
	{
		readonly MethodInfo ensureChildControls;

		readonly ConstructorInfo constructor;

		public TypeDescr(Type type)
		{
			// GetConstructor returns null when the type has no public parameterless constructor.
			constructor = type.GetConstructor(Type.EmptyTypes);
			ensureChildControls = type.GetMethod("EnsureChildControls", BindingFlags.Instance |
								   BindingFlags.NonPublic);
		}

		public ConstructorInfo Constructor => constructor;

	    public MethodInfo EnsureChildControls => ensureChildControls;
	}
}

/*
 * Binds attributed public properties and fields of an object to accessor objects that read and
 * write them through reflection. GetAccessors scans an object once, clones the attribute for each
 * marked member, binds the clone to the member's getter and setter or its FieldInfo plus the
 * object, and caches the list per object instance. Writing Property runs Validate, TypeConvert,
 * SetValue and OnUpdate in that order, and subclasses can override those hooks.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;

using RentaRel.Framework.ReflectionUtilities;

namespace RentaRel.Framework.ReflectionUtilities
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class PropertyAccessorAttribute : Attribute, ICloneable
	{
		/// <summary>
		/// Keyed by object identity, not Equals, so two equal but distinct objects get their own
		/// accessor lists.
		/// </summary>
		private static Hashtable Sm_objectBoundAttributes = new Hashtable(new ReferenceComparer());

		public Type PropertyType { get; set; }
		public string PropertyName { get; private set; }

		private MethodInfo Setter { get; set; }

		private MethodInfo Getter { get; set; }

		private FieldInfo FI { get; set; }

		private object Object;

		public object Property 
		{ 
			get
			{
				if (Getter != null)
					return Getter.Invoke(Object, null);
				return FI.GetValue(Object);
			} 
			
			set
			{
				// Validate receives the current and the new value; returning false drops the
				// assignment and OnUpdate is not called.
				if (Validate(Property, value))
				{
					SetValue(value);
					OnUpdate();
				}
			} 
		}

		public PropertyAccessorAttribute()
		{
		}

		protected PropertyAccessorAttribute(string a_propertyName, Type a_propertyType)
		{
			PropertyName = a_propertyName;
			PropertyType = a_propertyType;
		}

		public static ArrayList GetAccessors(object a_props)
		{
			if (a_props == null)
				throw new ArgumentNullException("a_props", "GetAccessors wymaga podania obiektu własności!");

			ArrayList retVal = null;
			if (Sm_objectBoundAttributes.Contains(a_props))
			{
				// A cached object gets back the same ArrayList instance each time, not a new copy.
				retVal = Sm_objectBoundAttributes[a_props] as ArrayList;
			}
			else
			{
				retVal = CreateBoundAccessors(a_props);
				if (retVal != null)
				{
					Sm_objectBoundAttributes.Add(a_props, retVal);
				}
			}
			return retVal;
		}

		private static ArrayList CreateBoundAccessors(object a_props)
		{
			ArrayList retVal = new ArrayList();
			// Maps property names to their attributes; once a property is bound its entry is
			// replaced by 0, so the get_ and set_ methods of one property yield a single binding,
			// e.g. get_Count binds Count and set_Count is then skipped.
			SortedList propertyNames = new SortedList();

			foreach (PropertyInfo pi in a_props.GetType().GetProperties())
			{
				PropertyAccessorAttribute paa = GetAttribute(pi.GetCustomAttributes(true), typeof(PropertyAccessorAttribute)) as PropertyAccessorAttribute;
				if (paa != null)
				{
					// PropertyType is set on the attribute instance returned by reflection and is
					// then carried into the bound copy by Clone.
					paa.PropertyType = pi.PropertyType;
					propertyNames.Add(pi.Name, paa);
				}
			}

			MethodInfo[] mis = a_props.GetType().GetMethods();
			foreach (MethodInfo mi in mis)
			{
				if (mi.Name.StartsWith("get_", StringComparison.Ordinal) || mi.Name.StartsWith("set_", StringComparison.Ordinal))
				{
					// Substring(4) drops the "get_" or "set_" prefix, leaving the property name
					// used as the key.
					string strPropertyName = mi.Name.Substring(4);
					if (propertyNames.ContainsKey(strPropertyName) && !propertyNames[strPropertyName].Equals(0))
					{
						PropertyAccessorAttribute paa = propertyNames[strPropertyName] as PropertyAccessorAttribute;
						if (paa != null)
						{
							propertyNames[strPropertyName] = 0;
							retVal.Add(paa.CreateBinding(a_props, strPropertyName));
						}
					}
				}
			}

			// Fields
			foreach (FieldInfo fi in a_props.GetType().GetFields())
			{
				PropertyAccessorAttribute paa = GetAttribute(fi.GetCustomAttributes(true), typeof(PropertyAccessorAttribute)) as PropertyAccessorAttribute;
				if (paa != null)
				{
					paa.PropertyType = fi.FieldType;
					retVal.Add(paa.CreateBindingField(a_props, fi));
				}
			}

			return retVal;
		}

		private static object GetAttribute(object[] a_attribs, Type a_type)
		{
			foreach (object ats in a_attribs)
			{
				if (a_type.IsInstanceOfType(ats))
				{
					return ats;
				}
			}
			return null;
		}

		private PropertyAccessorAttribute CreateBinding(object a_obj, string a_propertyName)
		{
			PropertyName = a_propertyName;
			MethodInfo getMi = a_obj.GetType().GetMethod("get_" + a_propertyName);
			MethodInfo setMi = a_obj.GetType().GetMethod("set_" + a_propertyName);

			// Clone copies only PropertyType and PropertyName, so derived attributes must override Clone to keep
			// their own state.
			PropertyAccessorAttribute ret = Clone() as PropertyAccessorAttribute;
			ret.BindToObject(setMi, getMi, a_obj);
			return ret;
		}

		private PropertyAccessorAttribute CreateBindingField(object a_obj, FieldInfo a_fieldInfo)
		{
			PropertyName = a_fieldInfo.Name;
			
			PropertyAccessorAttribute ret = Clone() as PropertyAccessorAttribute;
			ret.BindFieldToObject(a_fieldInfo, a_obj);
			return ret;
		}

		protected void SetValue(object a_value)
		{
			// A failed conversion yields null and nothing is written: with PropertyType Int32,
			// "12" writes 12, while "abc" makes Convert.ChangeType throw, TypeConvert returns null
			// and the member keeps its value.
			object val = TypeConvert(PropertyType, a_value);
			if (val != null)
			{
				if (Setter != null)
				{
					Setter.Invoke(Object, new[] { val });
				}
				else
				{
					FI.SetValue(Object, val);
				}
			}
		}

		protected virtual bool Validate(object a_value, object a_newValue)
		{
			return true;
		}

		protected virtual void OnUpdate()
		{
		}

		protected virtual object TypeConvert(Type a_typeDest, object a_value)
		{
			try
			{
				return Convert.ChangeType(a_value, a_typeDest);
			}
			catch(Exception)
			{
				return null;
			}
		}

		private void BindToObject(MethodInfo a_setter, MethodInfo a_getter, object a_o)
		{
			Setter = a_setter;
			Getter = a_getter;
			Object = a_o;
		}

		private void BindFieldToObject(FieldInfo a_fi, object a_o)
		{
			FI = a_fi;
			Object = a_o;
		}

		public virtual object Clone()
		{
			return new PropertyAccessorAttribute() { PropertyType = PropertyType, PropertyName = PropertyName };
		}

		/// <summary>
		/// Compares by reference and hashes with RuntimeHelpers.GetHashCode, which ignores any
		/// GetHashCode override, so the cache follows object identity.
		/// </summary>
		private class ReferenceComparer : IEqualityComparer
		{
			public new bool Equals(object a_x, object a_y)
			{
				return ReferenceEquals(a_x, a_y);
			}

			public int GetHashCode(object a_obj)
			{
				return RuntimeHelpers.GetHashCode(a_obj);
			}
		}
	}
}

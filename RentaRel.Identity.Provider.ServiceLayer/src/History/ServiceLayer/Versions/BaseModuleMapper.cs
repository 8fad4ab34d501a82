/*
 * Maps entity types to the VersionObject types that record them, and creates a fresh version
 * instance on an exact type match or returns null otherwise.
 */
using System;
using System.Collections.Generic;
using History.DomainModel;
using History.ServiceLayer.Interface;

namespace History.ServiceLayer.Versions
{
	public abstract class BaseModuleMapper : IModuleMapper
	{
		protected Dictionary<Type, Type> m_mapper;

		protected abstract void InitializeMappings();
		
		protected BaseModuleMapper()
		{
			m_mapper = new Dictionary<Type, Type>();
			// This call runs the subclass override before the subclass constructor body, so an
			// override cannot rely on fields that constructor sets.
			InitializeMappings();
		}

		public VersionObject GetNewObject(Type a_type)
		{
			Type type;
			if (m_mapper.TryGetValue(a_type, out type))
			{
				return (VersionObject)Activator.CreateInstance(type);
			}

			return null;
		}
	}
}

/*
 * Asks each module mapper in array order for a version object and returns the first non-null one.
 * Later mappers are not queried, and null means that no mapper knows the type.
 */
namespace History.ServiceLayer.Versions
{
	using System;
	using System.Linq;
	using DomainModel;
	using Interface;

	public class VersionTypeMapper
	{
		private readonly IModuleMapper[] m_mappers;

		public VersionTypeMapper(IModuleMapper[] a_mappers)
		{
			m_mappers = a_mappers;
		}

		public VersionObject GetNewObject(Type a_type)
		{
			return m_mappers.Select(m => m.GetNewObject(a_type)).FirstOrDefault(m => m != null);
		}
	}
}

/*
 * Wraps a data space and caches the schema from its first LoadSchema. The inner SchemaChanged
 * clears the cache and is raised again with this wrapper as sender. Name and ExpressionProvider
 * pass straight through.
 */
using System;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces
{
	public class CachedDataSpace : IDataSpace
	{
		private readonly IDataSpace _dataSpace;
		private SchemaSpec _schema;

		public CachedDataSpace(IDataSpace dataSpace)
		{
			_dataSpace = dataSpace;
			_dataSpace.SchemaChanged += (_, __) =>
			{
				_schema = null;
				SchemaChanged?.Invoke(this, EventArgs.Empty);
			};
		}

		public SchemaSpec LoadSchema()
		{
			// A null schema is not cached, so the next call asks the inner space again.
			return _schema ?? (_schema = _dataSpace.LoadSchema());
		}

		public IExpressionGroupProvider ExpressionProvider => _dataSpace.ExpressionProvider;

		public event EventHandler SchemaChanged;

		public string Name => _dataSpace.Name;
	}
}

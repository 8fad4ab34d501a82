/*
 * Data space whose schema and expression provider are supplied through Refresh, which raises
 * SchemaChanged. Before the first Refresh, LoadSchema returns null and Name throws. After it, Name
 * is the root record's name.
 */
using System;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces
{
	public class DataSpaceSource : IDataSpace
	{
		private SchemaSpec _schema;

		public string Name
		{
			get
			{
				if (_schema == null)
				{
					throw new InvalidOperationException("Data space was not loaded.");
				}

				return _schema.RootRecord.Name;
			}
		}

		public IExpressionGroupProvider ExpressionProvider { get; private set; }

		/// <summary>
		/// Returns the last refreshed schema as is, with no copy and no wait.
		/// </summary>
		SchemaSpec IDataSpaceSource.LoadSchema() => _schema;

		public event EventHandler SchemaChanged;

		public void Refresh(SchemaSpec schema, IExpressionGroupProvider expressions)
		{
			_schema = schema;
			ExpressionProvider = expressions;
			SchemaChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}

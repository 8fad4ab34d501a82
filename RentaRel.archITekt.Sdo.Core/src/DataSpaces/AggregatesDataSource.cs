/*
 * Keeps a schema of aggregate outputs for one data space. It fills the schema from the library and
 * keeps it in step with the library's change and remove events. The first full load runs at once,
 * or when an async library reports ready. LoadSchema blocks until that load has finished, then
 * returns a frozen copy. Each update raises SchemaChanged after releasing the lock.
 */
using System;
using System.Linq;
using System.Threading;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Annotations;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces
{
	public class AggregatesDataSource : IDataSpaceSource
	{
		private readonly IAggregateDescriptionSource _library;
		private readonly string _dataSpace;
		private readonly object _lock = new object();
		private readonly WorkingSchema _schema = new WorkingSchema(AggregatePath.RootPathName);
		/// <summary>
		/// Signalled once the first LoadFull ends, and LoadSchema waits on it.
		/// </summary>
		private readonly ManualResetEventSlim _isLoaded = new ManualResetEventSlim(false);

		public AggregatesDataSource(IAggregateDescriptionSource library, string dataSpace)
		{
			_library = library;
			_dataSpace = dataSpace;

			if (library is IAsyncSource asyncSource)
			{
				// With an async library, the load runs later through RegisterOnReady rather than
				// in the constructor.
				asyncSource.RegisterOnReady(LoadFull);
			}
			else
			{
				LoadFull();
			}

			_library.AggregateChanged += (_, e) => OnAggregateChanged(e.Value);
			_library.AggregateRemoved += (_, e) => OnAggregateRemoved(e.Value);
		}

		private void OnAggregateRemoved(AggregateDescription item)
		{
			if (item.DataSpace != _dataSpace)
			{
				return;
			}

			lock (_lock)
			{
				// Drops every field whose ASdoInfo ParentId is this aggregate's id. Fields without
				// that annotation stay.
				_schema.RemoveFields(i => i.GetAnnotation<ASdoInfo>()?.ParentId == item.GlobalUniqueId);
			}
			SchemaChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnAggregateChanged(AggregateDescription item)
		{
			if (item.DataSpace != _dataSpace)
			{
				return;
			}

			lock (_lock)
			{
				// Removes the aggregate's old fields first, so outputs it no longer has do not
				// linger after the update.
				_schema.RemoveFields(i => i.GetAnnotation<ASdoInfo>()?.ParentId == item.GlobalUniqueId);

				foreach (var output in item.Outputs.Where(o => !string.IsNullOrWhiteSpace(o.Name)))
				{
					_schema.AddOrUpdateField(ToFieldSpec(item, output), item.OutputPath);
				}
			}
			SchemaChanged?.Invoke(this, EventArgs.Empty);
		}

		private static FieldSpec ToFieldSpec(AggregateDescription item, AggregateOutputDescription output)
		{
			var field = output
							.ToField(item.GlobalUniqueId)
							.AddAnnotation(new SdoFileAnnotation
							{
								FileName = item.FileName,
								File = item.File.VersionStorageInfo
							});
			if (!string.IsNullOrEmpty(item.Description))
			{
				field.AnnotationsAdd(new ADescription(item.Description));
			}
			return field;
		}

		private void LoadFull()
		{
			try
			{
				var items = _library.ReadAll().Where(i => i.DataSpace == _dataSpace).ToList();
				lock (_lock)
				{
					foreach (var item in items)
					{
						foreach (var output in item.Outputs)
						{
							if (string.IsNullOrEmpty(output.Name))
							{
								continue;
							}
							_schema.AddOrUpdateField(ToFieldSpec(item, output), item.OutputPath);
						}
					}
				}
			}
			finally
			{
				// Set in finally, so a failing ReadAll still releases callers blocked in
				// LoadSchema, which then see whatever was added.
				_isLoaded.Set();
			}
		}

		public SchemaSpec LoadSchema()
		{
			_isLoaded.Wait();
			// The lock keeps event-driven edits from changing the schema while CreateFrozen copies
			// it.
			lock (_lock)
			{
				return _schema.CreateFrozen();
			}
		}

		public event EventHandler SchemaChanged;
	}
}

/*
 * Builds a record spec tree by path. Each record it creates or finds is cached under its path
 * string, and a backslash key stands for the root. Add methods resolve the target record through
 * GetOrAddRecord, then edit its fields. RemoveField prunes records left empty and evicts their
 * cache entries. Unwrap hands the root to the caller once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
  public class WorkingRecord
  {
    RecordSpec _root;
    /// <summary>
    /// Keys are the path strings as passed in, so RemoveField finds only records reached through
    /// this instance and ignores other paths.
    /// </summary>
    readonly Dictionary<string, RecordSpec> _recordLookup = new Dictionary<string, RecordSpec>();

    public WorkingRecord(RecordSpec root)
    {
      this._root = root;
      this._recordLookup.Add("\\", this._root);
    }

    public WorkingRecord()
      : this(new RecordSpec()
      {
        Name = "root"
      })
    {
    }

    /// <summary>
    /// A second call throws because the root is cleared here; RemoveFields also throws afterwards.
    /// </summary>
    public RecordSpec Unwrap()
    {
      RecordSpec root = this._root;
      if (root == null)
        throw new InvalidOperationException("Data already unwarapped.");
      this._root = null;
      return root;
    }

    public WorkingRecord AddOrUpdateField(FieldSpec field, string recordPath)
    {
      var fields = GetOrAddRecord(recordPath)
        .Fields;
      // A field of the same name is removed first, so the new field replaces it instead of adding
      // a duplicate.
      if (fields[field.Name] != null)
      {
        fields.Remove(field.Name);
      }
      fields.Add(field);
      return this;
    }

    public WorkingRecord AddOrIgnoreField(FieldSpec field, string recordPath)
    {
      var record = this.GetOrAddRecord(recordPath);
      if (record.Fields[field.Name] == null)
      {
        record.Fields.Add(field);
      }
      return this;
    }


    public WorkingRecord AddOrUpdateRecord(string path, Action<RecordSpec> setup = null)
    {
      RecordSpec record = this.GetOrAddRecord(path);
      if (setup != null)
      {
        setup(record);
      }
      return this;
    }

    /// <summary>
    /// Null or empty means the root. On a cache miss the tree is walked from the root, so existing
    /// records are reused.
    /// </summary>
    RecordSpec GetOrAddRecord(string path)
    {
      if (string.IsNullOrEmpty(path)) path = "\\";
      var record = this._recordLookup.GetIfPresent(path);
      if (record != null) return record;

      var root = this._recordLookup["\\"];
      record = WorkingRecord.CreateRecord(root, path);
      this._recordLookup.Add(path, record);
      return record;
    }

    private static RecordSpec CreateRecord(RecordSpec root, string path)
    {
      var record = root;

      // Each segment reuses an existing child of that name or adds a new mandatory record.
      foreach (var s in AggregatePath.SplitPath(path))
      {
        var childRecord = record.ChildRecords[s];
        if (childRecord == null)
        {
          childRecord = new RecordSpec()
          {
            Name = s,
            Mandatory = true
          };
          record.ChildRecords.Add(childRecord);
        }
        record = childRecord;
      }
      return record;
    }

    public WorkingRecord RemoveField(string name, string path)
    {
      RecordSpec recordSpec = this._recordLookup.GetIfPresent(!string.IsNullOrEmpty(path) ? path : "\\");
      if (recordSpec == null)
        return this;
      // First throws if no field has that name.
      recordSpec.RemoveChild(recordSpec.Fields.First<FieldSpec>(i => i.Name == name));
      WorkingRecord.RemoveEmptyRecords(recordSpec);
      // Empty records may have been detached, so their cache entries are dropped; the path is rebuilt on next use.
      foreach (var key in this._recordLookup.Where(kv => kv.Key != "\\" && !kv.Value.Children().Any<BaseSchemaObject>()).Select(kv => kv.Key).ToList())
        this._recordLookup.Remove(key);
      return this;
    }

    /// <summary>
    /// Walks upward, removing each childless record from its parent, until it reaches the root or a
    /// record that still has children. For example, removing the only field of B in root/A/B
    /// removes B, then A, and stops at root.
    /// </summary>
    private static void RemoveEmptyRecords(RecordSpec record)
    {
      while (true)
      {
        var p = record.ParentRecord;
        if (p == null || record.Children().Any<BaseSchemaObject>())
          break;
        p.RemoveChild(record);
        record = p;
      }
    }

    public void RemoveFields(Func<FieldSpec, bool> predicate)
    {
      var root = this._root ??
                 throw new InvalidOperationException("Data already unwarapped.");
      // Keeps only fields for which predicate is false.
      root.FilterFieldsInPlace(i => !predicate(i));
    }
  }
}

// Stands in for the VTS2 business platform profile's storage of data records (VTS2.Profiles.VBP.Data): the records of a
// tree that stand for data module structures (AEdmxRec) are written to their tables through the data module.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.DataModule.DataAccess.Impl;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;
using VTS2.Base.Data.Types;

namespace VTS2.Profiles.VBP.Data {
  /// <summary>
  /// Writes record trees to the data module.
  /// </summary>
  public static class RecordStorage {
    /// <summary>
    /// Writes the new and changed records of the tree (those standing for a structure) as rows of their structures'
    /// tables, puts the ids of new rows into their records' Id fields, and deletes the rows of removed records.
    /// </summary>
    public static void ApplyTreeChanges2Da(this DataRecord a_root) {
      var dataAccess = new TableDataAccess();
      foreach (var record in Tree(a_root)) {
        foreach (var removed in record.RemovedChildren.Where(r => r.Id > 0)) {
          var structure = Structure(removed);
          if (structure != null) {
            dataAccess.Delete(DmHelper.GetDataElement(structure.Value, removed.Id));
          }
        }
        record.RemovedChildren.Clear();
        var structureId = Structure(record);
        if (structureId == null || (record.Id > 0 && !record.IsSomeFieldModified)) {
          continue;
        }
        var row = (TableDataElement)(record.Id > 0 ? DmHelper.GetDataElement(structureId.Value, record.Id) : DmHelper.CreateDataElement(structureId.Value));
        var spec = (RecordSpec)record.RecordSpec;
        foreach (var field in spec.Fields.Where(f => f.Name != "Id")) {
          var column = field.GetAnnotation<AEdmxField>()?.Column ?? field.Name;
          if (row.ColumnTypes.ContainsKey(column)) {
            row.Set(column, record[field.Idx] is Vts2BinaryInstance blob ? blob.Value : record[field.Idx]);
          }
        }
        dataAccess.Save(row);
        if (spec.Fields["Id"] is FieldSpec id) {
          record[id.Idx] = id.Type.GetVtsTypedObject(row.Id);
        }
        record.AcceptChanges();
      }
    }

    /// <summary>
    /// Writes the tree (<see cref="ApplyTreeChanges2Da"/>), so its new records get their keys.
    /// </summary>
    public static void SaveAndReadKeys(this DataRecord a_root) {
      (a_root ?? throw new InvalidOperationException("No element is loaded.")).ApplyTreeChanges2Da();
    }

    private static Guid? Structure(DataRecord a_record) => (a_record.RecordSpec as RecordSpec)?.GetAnnotation<AEdmxRec>()?.StructureId;

    private static IEnumerable<DataRecord> Tree(DataRecord a_record) {
      yield return a_record;
      var spec = a_record.RecordSpec as RecordSpec;
      foreach (var child in spec?.ChildRecords ?? Enumerable.Empty<RecordSpec>()) {
        foreach (var record in a_record.ChildrenAt(child.Idx).ToList().SelectMany(Tree)) {
          yield return record;
        }
      }
    }
  }

  /// <summary>
  /// The records of one child record of a parent record, as a data list.
  /// </summary>
  public class RecIDataList : IDataList {
    private readonly DataRecord m_parent;
    private readonly RecordSpec m_spec;

    /// <summary>
    /// The records of <paramref name="a_spec"/> under <paramref name="a_parent"/> (null: a list without a parent, empty).
    /// </summary>
    public RecIDataList(DataRecord a_parent, RecordSpecF a_spec) {
      m_parent = a_parent;
      m_spec = (RecordSpec)a_spec;
    }

    private IReadOnlyList<DataRecord> Items => m_parent?.ChildrenAt(m_spec.Idx) ?? new DataRecord[0];

    public int Count => Items.Count;

    public IDataElement this[int a_index] => Items[a_index];

    public IDataElement AddNew() => (m_parent ?? throw new InvalidOperationException("The list has no parent record.")).AddChild(m_spec.Idx, m_spec);

    public void Remove(IDataElement a_element) => ((DataRecord)a_element).Remove();

    public void Clear() {
      foreach (var record in Items.ToList()) {
        record.Remove();
      }
    }

    public int Id => 0;

    public object EntityObject => m_spec.Name;

    public IRecordSpec RecordSpec => m_spec;

    public Guid GetDictionaryId() => Guid.Empty;

    public object Get(string a_path) => throw new NotSupportedException("A list has no fields.");

    public void Set(string a_path, object a_value) => throw new NotSupportedException("A list has no fields.");

    public IEnumerator<IDataElement> GetEnumerator() => Items.Cast<IDataElement>().GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}

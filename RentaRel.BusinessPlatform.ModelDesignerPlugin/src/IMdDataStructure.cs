using System;
using System.Collections.Generic;
using System.Linq;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.ModelDesignerPlugin
{
  /// <summary>
  /// A model's data: its groups (child records), by name.
  /// </summary>
  public interface IMdDataStructure
  {
    /// <summary>
    /// The groups of a repeating group name, in order.
    /// </summary>
    IEnumerable<IMdDataGroup> GetDataGroups(string a_name);

    /// <summary>
    /// The (first) group of the name; null when there is none.
    /// </summary>
    IMdDataGroup GetDataGroup(string a_name);

    /// <summary>
    /// A new, empty group of the name, not yet in the structure; null when the structure has no such group.
    /// </summary>
    IMdDataGroup CreateNewInstance(string a_name);

    void AddDataGroupToList(string a_name, IMdDataGroup a_group);
  }

  /// <summary>
  /// A group of a model's data: its values by field name, and groups of its own.
  /// </summary>
  public interface IMdDataGroup : IMdDataStructure
  {
    string GetStringValue(string a_name);

    /// <summary>
    /// The value when it is a decimal number, else null.
    /// </summary>
    decimal? GetDecimalValue(string a_name);

    DateTime? GetDateValue(string a_name);

    Guid? GetGuidValue(string a_name);

    bool? GetBooleanValue(string a_name);

    void SetValue(string a_name, string a_value);

    void SetValue(string a_name, decimal a_value);

    void SetValue(string a_name, DateTime a_value);

    void SetValue(string a_name, Guid a_value);

    void SetValue(string a_name, bool a_value);
  }

  /// <summary>
  /// A model's data group kept in a data record.
  /// </summary>
  internal class MdDataGroup : IMdDataGroup
  {
    public MdDataGroup(DataRecord a_record)
    {
      Record = a_record;
    }

    public DataRecord Record { get; }

    public IEnumerable<IMdDataGroup> GetDataGroups(string a_name) => Record.Children(a_name).Select(i => new MdDataGroup(i));

    public IMdDataGroup GetDataGroup(string a_name) => GetDataGroups(a_name).FirstOrDefault();

    public IMdDataGroup CreateNewInstance(string a_name)
    {
      var spec = Record.RecordSpec.ChildRecords[a_name];
      return spec == null ? null : new MdDataGroup(new DataRecord(spec));
    }

    public void AddDataGroupToList(string a_name, IMdDataGroup a_group) => Record.AppendChild(((MdDataGroup)a_group).Record);

    public string GetStringValue(string a_name) => Record[a_name]?.ToString();

    public decimal? GetDecimalValue(string a_name) => Record[a_name] as decimal?;

    public DateTime? GetDateValue(string a_name) => Record[a_name] as DateTime?;

    public Guid? GetGuidValue(string a_name) => Record[a_name] as Guid?;

    public bool? GetBooleanValue(string a_name) => Record[a_name] as bool?;

    public void SetValue(string a_name, string a_value) => Record[a_name] = a_value;

    public void SetValue(string a_name, decimal a_value) => Record[a_name] = a_value;

    public void SetValue(string a_name, DateTime a_value) => Record[a_name] = a_value;

    public void SetValue(string a_name, Guid a_value) => Record[a_name] = a_value;

    public void SetValue(string a_name, bool a_value) => Record[a_name] = a_value;
  }
}

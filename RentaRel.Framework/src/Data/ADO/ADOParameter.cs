using System;
using System.Data;

namespace RentaRel.Framework.Data.ADO
{
  /// <summary>
  /// A command parameter: its name, value (<see langword="null"/> goes as a database null) and type.
  /// </summary>
  public class ADOParameter
  {
    public ADOParameter(string a_name, object a_value, DbType a_dbType)
    {
      Name = a_name;
      Value = a_value;
      DbType = a_dbType;
    }

    public string Name { get; }

    public object Value { get; }

    public DbType DbType { get; }

    /// <summary>
    /// Adds the parameter to a command.
    /// </summary>
    public virtual void AddTo(IDbCommand a_command)
    {
      var parameter = a_command.CreateParameter();
      parameter.ParameterName = Name;
      parameter.DbType = DbType;
      parameter.Value = Value ?? DBNull.Value;
      a_command.Parameters.Add(parameter);
    }
  }
}

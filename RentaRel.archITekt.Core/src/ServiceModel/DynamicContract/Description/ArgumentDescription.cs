using System;

namespace RentaRel.archITekt.Core.ServiceModel.DynamicContract.Description
{
  /// <summary>
  /// A parameter of an operation built at run time.
  /// </summary>
  public class ArgumentDescription
  {
    public ArgumentDescription(string a_name, Type a_type)
    {
      Name = a_name;
      Type = a_type;
    }

    public string Name { get; }

    public Type Type { get; }

    /// <summary>
    /// Gets or sets whether the parameter is an output one.
    /// </summary>
    public bool IsOut { get; set; }
  }
}

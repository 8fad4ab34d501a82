using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.archITekt.Core.ServiceModel.DynamicContract.Description
{
  /// <summary>
  /// An operation built at run time: its name, return type and parameters.
  /// </summary>
  public class MethodDescription
  {
    public MethodDescription(string a_name, Type a_returnType, IEnumerable<ArgumentDescription> a_arguments)
    {
      Name = a_name;
      ReturnType = a_returnType;
      Arguments = a_arguments.ToArray();
    }

    public string Name { get; }

    public Type ReturnType { get; }

    public ArgumentDescription[] Arguments { get; }
  }
}

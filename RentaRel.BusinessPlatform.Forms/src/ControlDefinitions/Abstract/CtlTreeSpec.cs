using System;
using System.Collections.Concurrent;
using System.Linq;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract
{
  /// <summary>
  /// The CTL tree of a control definition type: one field for each of its public settings, read by formulas.
  /// </summary>
  internal static class CtlTreeSpec
  {
    private static readonly ConcurrentDictionary<Type, RecordSpec> s_specs = new ConcurrentDictionary<Type, RecordSpec>();

    public static RecordSpec For(Type a_definitionType)
    {
      return s_specs.GetOrAdd(a_definitionType, t =>
      {
        var spec = new RecordSpec(null, "CTL");
        foreach (var property in t.GetProperties().Where(p => p.GetIndexParameters().Length == 0))
          spec.Fields.Add(new FieldSpec(null, property.Name));
        return spec;
      });
    }
  }
}

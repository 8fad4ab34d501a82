/*
 * Marks a property with a schema path; CreateDesignTimeSource emits it on each aggregate property.
 */
using System;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Internals
{
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class SchemaPathAttribute : Attribute
  {
    public string Path { get; }

    public SchemaPathAttribute(string path)
    {
      Path = path;
    }
  }
}

using System;
using System.ComponentModel.Composition;

namespace RentaRel.Framework.Composition.Configuration
{
  /// <summary>
  /// Metadata attribute for exposing specified <paramref name="a_configurationTypes" /> 
  /// and <paramref name="a_targets" /> by an <see cref="IApplicationConfiguration" /> export.
  /// </summary>
  /// <seealso cref="RentaRel.Framework.Composition.Configuration.ApplicationConfigurationMetadataBaseAttribute" />
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
  public sealed class ApplicationConfigurationMetadataAttribute : ApplicationConfigurationMetadataBaseAttribute
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationConfigurationMetadataAttribute"/> class.
    /// </summary>
    /// <param name = "a_target">A valid <see cref="System.String">String</see> that represents the host 
    /// system environment for which the configuration applies.</param>
    /// <param name="a_configurationTypes"><para>A non-empty array of configuration interface <see cref="System.Type">types</see> 
    /// a configuration exposes. If omitted or empty, the exported class only exposes itself as
    /// its type.</para></param>
    /// <exception cref="ArgumentNullException">Thrown if <paramref name="a_target" /> is a <see langword="null"/> reference 
    /// or zero-length string.</exception>
    public ApplicationConfigurationMetadataAttribute(string a_target, params Type[] a_configurationTypes) :
      base(a_target, a_configurationTypes) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationConfigurationMetadataAttribute" /> class.
    /// </summary>
    /// <param name = "a_targets">A non-empty array of <see cref="System.String">strings</see> each of which represents 
    /// a host system environment for which the configuration applies.</param>
    /// <param name="a_configurationTypes"><para>A non-empty array of configuration interface <see cref="System.Type">types</see> 
    /// a configuration exposes. If omitted or empty, the exported class only exposes itself as
    /// its type.</para></param>
    /// <exception cref="ArgumentNullException">Thrown if <paramref name="a_targets" /> is a <see langword="null" /> reference 
    /// or is empty array.</exception>
    public ApplicationConfigurationMetadataAttribute(string[] a_targets, params Type[] a_configurationTypes) : 
      base(a_targets, a_configurationTypes) { }
  }
}

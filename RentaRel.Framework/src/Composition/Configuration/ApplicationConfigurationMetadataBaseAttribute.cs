using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace RentaRel.Framework.Composition.Configuration
{
  /// <summary>
  /// A base class for metadata attributes <see cref="ApplicationConfigurationMetadataAttribute" /> and 
  /// <see cref="DefaultApplicationConfigurationMetadataAttribute" />.
  /// </summary>
  /// <seealso cref="ExportAttribute" />
  /// <seealso cref="IApplicationConfigurationMetadata" />
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
  public abstract class ApplicationConfigurationMetadataBaseAttribute : ExportAttribute, IApplicationConfigurationMetadata
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationConfigurationMetadataBaseAttribute"/> class.
    /// </summary>
    /// <param name = "a_target">A valid <see cref="System.String">String</see> that represents the host 
    /// system environment for which the configuration applies.</param>
    /// <param name="a_configurationTypes">A non-empty array of configuration interface <see cref="System.Type">types</see> 
    /// a configuration exposes. If omitted or empty, the exported class only exposes itself as
    /// its type.</param>
    /// <exception cref="ArgumentNullException">Thrown if <paramref name="a_target" /> is a <see langword="null"/> reference 
    /// or zero-length string.</exception>
    /// <remarks>Contract type for <see cref="ExportAttribute.ContractType" /> is set to <see cref="IApplicationConfiguration"/>.
    /// </remarks>
    protected ApplicationConfigurationMetadataBaseAttribute(string a_target, params Type[] a_configurationTypes)
      : this(new[] { a_target }, a_configurationTypes) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationConfigurationMetadataBaseAttribute" /> class.
    /// </summary>
    /// <param name = "a_target">A string enumeration value that represents the host system environment for which the part metadata applies.</param>
    /// <param name="a_configurationTypes"><para>A non-empty array of configuration interface <see cref="System.Type">types</see> 
    /// a configuration exposes. If omitted or empty, the exported class only exposes itself as
    /// its type.</para></param>
    /// <exception cref="ArgumentNullException">Thrown if <paramref name="a_target" /> is a <see langword="null" /> reference 
    /// or zero-length string.</exception>
    /// <remarks>Contract type for <see cref="ExportAttribute.ContractType" /> is set to <see cref="IApplicationConfiguration"/>.
    /// </remarks>
    protected ApplicationConfigurationMetadataBaseAttribute(Enum a_target, params Type[] a_configurationTypes) :
      this(a_target.ToStringsArray(), a_configurationTypes) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationConfigurationMetadataBaseAttribute" /> class.
    /// </summary>
    /// <param name = "a_targets">A non-empty array of <see cref="System.String">strings</see> each of which represents 
    /// a host system environment for which the configuration applies.</param>
    /// <param name="a_configurationTypes"><para>A non-empty array of configuration interface <see cref="System.Type">types</see> 
    /// a configuration exposes. If omitted or empty, the exported class only exposes itself as
    /// its type.</para></param>
    /// <exception cref="ArgumentNullException">Thrown if <paramref name="a_targets" /> is a <see langword="null" /> reference 
    /// or is an empty array.</exception>
    /// <remarks>Contract type for <see cref="ExportAttribute.ContractType" /> is set to <see cref="IApplicationConfiguration"/>.
    /// </remarks>
    protected ApplicationConfigurationMetadataBaseAttribute(string[] a_targets, params Type[] a_configurationTypes) : base(typeof(IApplicationConfiguration))
    {
      // This is the same validation as the service attribute. A null, empty or blank-entry target
      // list raises ArgumentNullException before the contract type matters.
      if (a_targets is null || a_targets.Length == 0 || a_targets.Any(t => string.IsNullOrWhiteSpace(t)))
      {
        throw new ArgumentNullException(nameof(a_targets));
      }

      // The export contract is fixed to IApplicationConfiguration by the base constructor call.
      // The configurator relies on that when it queries exports by that interface.
      Targets = a_targets;
      // A params argument that is omitted arrives as an empty array, not null, so null is only
      // possible when it is passed explicitly. An empty array means the configuration registers
      // under its own runtime type.
      ConfigurationTypes = a_configurationTypes ?? throw new ArgumentNullException(nameof(a_configurationTypes));
    }

    /// <summary>
    /// Gets the array of <exception cref="System.String">String</exception> values that represents a host system 
    /// environments for which the configuration applies.
    /// </summary>
    /// <returns>
    /// The array of <exception cref="System.String">String</exception> values that represents a host system environments for which the configuration applies.
    /// </returns>
    public string[] Targets { get; private set; }

    /// <summary>
    /// Gets an array of configuration interface <see cref="System.Type">types</see> a configuration exposes.
    /// </summary>
    /// <returns>
    /// An array of configuration interface <see cref="System.Type">types</see> a configuration exposes.
    /// </returns>
    public Type[] ConfigurationTypes { get; private set; }
  }
}

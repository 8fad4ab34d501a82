using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace RentaRel.Framework.Composition.ServiceLocation
{
  /// <summary>
  /// A base class for <see cref="MetadataAttribute"/>(s) like <see cref="ApplicationServiceMetadataAttribute"/> 
  /// and <see cref="DefaultApplicationServiceMetadataAttribute"/>.
  /// </summary>
  /// <seealso cref="System.Attribute" />
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public abstract class ApplicationServiceMetadataBaseAttribute : Attribute
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationServiceMetadataBaseAttribute"/> class.
    /// </summary>
    /// <param name="a_target">A valid <see cref="System.String"/> that represents the service host target environment for which the part metadata applies.</param>
    /// <param name="a_serviceType">Type of the service.</param>
    /// <param name="a_name">Name of the service. If omittted, default name for <paramref name="a_targets"/> value is used.</param>
    /// <param name="a_scope">The service scope <see cref="Scope">ApplicationScope</see> 
    /// If omitted, the (<see cref="Scope.Instance" />) scope defaults to the container registration with 
    /// the same <paramref name="a_targets" /> value and the same <paramref name="a_serviceType" />.</param>
    /// <exception cref="ArgumentNullException">Thrown if at least one of the parameters is <see langword="null" />.</exception>
    protected ApplicationServiceMetadataBaseAttribute(string a_target, Type a_serviceType, string? a_name = null,
      Scope a_scope = Scope.Local) :
      this(new[] { a_target }, a_serviceType, a_name, a_scope) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationServiceMetadataBaseAttribute"/> class.
    /// </summary>
    /// <param name="a_target">A string enumeration value that represents the service host target environment for which the part metadata applies.
    /// </param>
    /// <param name="a_serviceType">Type of the service.</param>
    /// <param name="a_name">Name of the service. If omittted, default name for <paramref name="a_targets"/> value is used.</param>
    /// <param name="a_scope">The service scope <see cref="Scope">ApplicationScope</see> 
    /// If omitted, the (<see cref="Scope.Instance" />) scope defaults to the container registration with 
    /// the same <paramref name="a_targets" /> value and the same <paramref name="a_serviceType" />.</param>
    /// <exception cref="ArgumentNullException">Thrown if at least one of the parameters is <see langword="null" />.</exception>
    protected ApplicationServiceMetadataBaseAttribute(Enum a_target, Type a_serviceType, string? a_name = null,
      Scope a_scope = Scope.Local) :
      this(a_target.ToStringsArray(), a_serviceType, a_name, a_scope) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationServiceMetadataBaseAttribute"/> class.
    /// </summary>
    /// <param name="a_targets">A valid non-empty array of <see cref="System.String">strings</see> that 
    /// represents the service host target environment for which the part applies.
    /// </param>
    /// <param name="a_serviceType">Type of the service.</param>
    /// <param name="a_name">Name of the service. If omittted, default name for <paramref name="a_targets"/> value is used.</param>
    /// <param name="a_scope">The service scope <see cref="Scope">ApplicationScope</see> 
    /// If omitted, the (<see cref="Scope.Instance" />) scope defaults to the container registration with 
    /// the same <paramref name="a_targets" /> value and the same <paramref name="a_serviceType" />.</param>
    /// <exception cref="ArgumentNullException">Thrown if at least one of the parameters is <see langword="null" />.</exception>
    protected ApplicationServiceMetadataBaseAttribute(string[] a_targets, Type a_serviceType, string? a_name = null,
      Scope a_scope = Scope.Local)
    {
      // A null, empty or blank-entry target array is rejected before any state is set, so a
      // constructed attribute always carries at least one usable target. All three cases raise
      // ArgumentNullException, including the empty and whitespace ones.
      if (a_targets is null || a_targets.Length == 0 || a_targets.Any(t => string.IsNullOrWhiteSpace(t)))
      {
        throw new ArgumentNullException(nameof(a_targets));
      }

      // The caller's array is kept as given rather than copied. The single-target constructor
      // wraps its string in a fresh one-element array, so for example "Web" becomes ["Web"].
      Targets = a_targets;
      // Only the service type is checked for null. The name may stay null, which the services
      // manager logs as an unnamed registration.
      ServiceType = a_serviceType ?? throw new ArgumentNullException(nameof(a_serviceType));
      Name = a_name;
      // Scope defaults to Local in every constructor. In the services manager only Global leads to
      // instance registration, and every other scope leads to type registration.
      Scope = a_scope;
    }

    /// <summary>
    /// Gets the array of Target names the service is defined for.
    /// </summary>
    /// <value>
    /// The service location targets that describe a service host target environment(s) for which the service is configured.
    /// </value>
    public string[] Targets { get; private set; }

    /// <summary>
    /// Gets the type of the service.
    /// </summary>
    /// <value>
    /// The type of the service the attribute relates to.
    /// </value>
    public Type ServiceType { get; private set; }

    /// <summary>
    /// Gets the name of the service.
    /// </summary>
    /// <value>
    /// The name of the service the attribute relates to.
    /// </value>
    public string? Name { get; private set; }

    /// <summary>
    /// Gets the service scope.
    /// </summary>
    /// <value>
    /// The <see cref="IServiceContainer" /> container scope within which the service is being registered.
    /// </value>
    public Scope Scope { get; private set; }
  }
}

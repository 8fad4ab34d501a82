// Stands in for RentaRel.archITekt.Core.License.Architekt.ArchitektLicense, the licence check of a
// component. No licence can be had here, so the check always refuses: it reads no key and has no
// way around it.
using System.ComponentModel;

namespace RentaRel.archITekt.Core.License.Architekt {
  /// <summary>
  /// The licence check of one platform component.
  /// </summary>
  public class ArchitektLicense {
    private readonly ArchitektComponents m_component;

    /// <summary>
    /// Initializes a new instance of the <see cref="ArchitektLicense"/> class for a component.
    /// </summary>
    public ArchitektLicense(ArchitektComponents a_component) {
      m_component = a_component;
    }

    /// <summary>
    /// Throws unless a licence allows the component to start; none does.
    /// </summary>
    /// <exception cref="LicenseException">Always: there is no licence for the component.</exception>
    public void EnsureCanStart() {
      throw new LicenseException(typeof(ArchitektLicense), this,
        "No archITekt licence allows the component '" + m_component + "' to start.");
    }
  }
}

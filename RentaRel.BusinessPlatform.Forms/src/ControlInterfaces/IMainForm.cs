using RentaRel.BusinessPlatform.Rights.Contracts;

namespace RentaRel.BusinessPlatform.Forms.ControlInterfaces {
  /// <summary>
  /// The main (root) control of a form definition.
  /// </summary>
  public interface IMainForm : IRightsConfigurable {
  }
}

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
  /// <summary>
  /// A control whose content is laid out without grid rows: a row inside it renders as a plain container.
  /// </summary>
  public interface IWithoutRow
  {
  }
}

namespace RentaRel.BusinessPlatform.Web.Actions
{
    /// <summary>
    /// The selection of list elements a list action runs on: exactly one, one or more, or any (none needed).
    /// </summary>
    public enum SelectionMode
    {
        Single,
        Multiple,
        SelectionIndependent
    }

    /// <summary>
    /// An action telling the selection it runs on.
    /// </summary>
    public interface ISelectionMode
    {
        SelectionMode SupportedSelectionMode { get; }
    }
}

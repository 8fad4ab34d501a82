namespace RentaRel.Framework.Menu.Logic
{
    public interface IButton
    {
        /// <summary>
        /// Treść przycisku
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Akcja przycisku
        /// </summary>
        string Action { get; }
    }
}

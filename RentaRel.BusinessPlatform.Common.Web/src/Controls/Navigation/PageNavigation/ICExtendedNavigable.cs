namespace RentaRel.BusinessPlatform.Common.Web.Controls.Navigation.PageNavigation
{
    /// <summary>
    /// Navigable control that needs a hook before page state is stored.
    /// </summary>
    public interface ICExtendedNavigable
    {
        /// <summary>
        /// Called for each control in pagenavigator before state is saved.
        /// </summary>
        void PreSaveState();
    }
}

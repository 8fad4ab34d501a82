namespace RentaRel.Framework.Web.Core.Navigation.QueryNavigator
{
    /// <summary>
    /// Marks a control's state object that the state manager saves and loads between navigation steps.
    /// </summary>
    public interface IPersistedState
    {
    }
}

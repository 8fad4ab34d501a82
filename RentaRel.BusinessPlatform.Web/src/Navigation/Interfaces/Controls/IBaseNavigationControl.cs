using RentaRel.BusinessPlatform.Common.Navigation;

namespace RentaRel.BusinessPlatform.Web.Navigation.Interfaces.Controls
{
    /// <summary>
    /// A control of the documents page showing an element reached by navigation.
    /// </summary>
    public interface IBaseNavigationControl
    {
        /// <summary>
        /// The navigation data the element was shown with.
        /// </summary>
        EventArgNavigation DispInfo { get; }
    }

    /// <summary>
    /// A navigation control showing its element in a viewer of type <typeparamref name="T"/>,
    /// reached with navigation data of type <typeparamref name="TR"/>.
    /// </summary>
    public interface IBaseNavigationControl<TR, T> : IBaseNavigationControl where TR : EventArgNavigation
    {
        /// <summary>
        /// The navigation data the element is shown with.
        /// </summary>
        TR DisplayInfo { get; }

        /// <summary>
        /// The viewer showing the element.
        /// </summary>
        T View { get; }
    }
}

/*
 * Contract for a navigable control: three navigation events paired with MoveNext, SwitchCurrent
 * and MovePrev methods taking EventArgNavigation, plus InitControl and a load and save pair for
 * ControlState.
 */
using System.Web.UI;



namespace RentaRel.Framework.Web.Core.Navigation.PageNavigator
{
    public interface ICBaseControl
    {
        event NavigationEventHandler OnMoveNext;

        event NavigationEventHandler OnSwitchCurrent;

        event NavigationEventHandler OnMovePrev;

        string QueryParams { get; set; }

        string Title { get; set;}

        bool IsControlPostBack { get; set;}

        void MoveNext(EventArgNavigation a_e);

        void SwitchCurrent(EventArgNavigation a_e);

        void MovePrev(EventArgNavigation a_e);

        void InitControl(EventArgNavigation a_NavigationArg);

        /// <summary>
        /// Counterpart of SaveControlState; both take the same ControlState type.
        /// </summary>
        void LoadControlState(ControlState a_State);

        void SaveControlState(ControlState a_State);
    }
}

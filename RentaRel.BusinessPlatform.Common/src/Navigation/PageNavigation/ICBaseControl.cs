namespace RentaRel.BusinessPlatform.Common.Navigation.PageNavigation {
  public delegate void NavigationEventHandler(object sender, EventArgNavigation e);

  /// <summary>
  /// A step of the control navigator, as the framework's <c>ICBaseControl</c> (RentaRel.Framework.Web.Core) over the
  /// platform's navigation data.
  /// </summary>
  public interface ICBaseControl {
    event NavigationEventHandler OnMoveNext;

    event NavigationEventHandler OnSwitchCurrent;

    event NavigationEventHandler OnMovePrev;

    string QueryParams { get; set; }

    string Title { get; set; }

    bool IsControlPostBack { get; set; }

    void MoveNext(EventArgNavigation a_e);

    void SwitchCurrent(EventArgNavigation a_e);

    void MovePrev(EventArgNavigation a_e);

    void InitControl(EventArgNavigation a_NavigationArg);

    void LoadControlState(ControlState a_State);

    void SaveControlState(ControlState a_State);
  }
}

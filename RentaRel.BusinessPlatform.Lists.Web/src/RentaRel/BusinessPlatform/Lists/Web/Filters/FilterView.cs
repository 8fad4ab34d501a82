using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Lists.Filters.Interfaces;
using RentaRel.BusinessPlatform.Lists.Groups;
using RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters
{
  #region FilterView

  /// <summary>
  /// Formularz elementów filtrujących
  /// </summary>
  [ParseChildren( true )]
  public class FilterView : UserControl, IFilterView
  {
    #region Kontrolki i zadeklarowane zmienne

    /// <summary>
    /// Nr wiersza (licząc tylko kontrolki widoczne)
    /// </summary>
    protected int ControlIndex;

    /// <summary>
    /// Nr komórki w wierszu (licząc tylko kontrolki widoczne)
    /// </summary>
    protected int ColumnIndex;

    /// <summary>
    /// Nr wiersza
    /// </summary>
    protected int RowIndex;

    /// <summary>
    /// Komórka, która uruchamia uruchomienie starego layoutu.
    /// </summary>
    protected RowTemplateContainer StartContainer;

    /// <summary>
    /// Placeholder na elementy filtrujące
    /// </summary>
    protected PlaceHolder InputsPlaceHolder;

    /// <summary>
    /// PH na przyciski akcji: wyszukiwania i reset listy
    /// </summary>
    protected PlaceHolder ActionButtonsPlaceHolder;

    /// <summary>
    /// Przycisk wyszukiwania
    /// </summary>
    protected LinkButtonWithIcon SearchButton;

    /// <summary>
    /// Przycisk resetowania listy w ramach widoku
    /// </summary>
    protected LinkButtonWithIcon ResetListButton;

    private bool _searchButtonVisible;
    private bool _resetListButtonVisible;
    private Dictionary<Guid, FilterGroupDefinition> _groups;
    private int _tableId;

    /// <summary>
    /// Czy widoczny jest przycisk "Szukaj"
    /// </summary>
    public bool SearchButtonVisible
    {
      get
      {
        return _searchButtonVisible;
      }
      set
      {
        _searchButtonVisible = value;
        // SearchButton is created in the constructor, so this setter can be used before OnInit.
        SearchButton.Visible = value;
      }
    }

    /// <summary>
    /// Czy widoczny jest przycisk "Resetuj listę"
    /// </summary>
    public bool ResetListButtonVisible
    {
      get
      {
        return _resetListButtonVisible;
      }
      set
      {
        _resetListButtonVisible = value;
        ResetListButton.Visible = value;
      }
    }

    #endregion

    #region Nowe/zmienione właściwości

    /// <summary>
    /// Klasa CSS przycisku "Szukaj"
    /// </summary>
    [
    Themeable( true ),
    Category( "Appearance" ),
    DefaultValue( "k-button" ),
    Description( "Klasa CSS przycisku \"Szukaj\"" )
    ]
    public string SearchButtonCssClass
    {
      get;
      set;
    } = "k-button";

    /// <summary>
    /// Klasa CSS przycisku "Resetuj listę"
    /// </summary>
    [
    Themeable( true ),
    Category( "Appearance" ),
    DefaultValue( "k-button" ),
    Description( "Klasa CSS przycisku \"Resetuj listę\"" )
    ]
    public string ResetListButtonCssClass
    {
      get;
      set;
    } = "k-button reset";

    /// <summary>
    /// Część wielkości pola do wprowadzania wartości względem całkowitej wielkości pola.
    /// </summary>
    [
    Themeable( true ),
    Category( "Appearance" ),
    DefaultValue( 0.5 ),
    Description( "Stosunek wielkości komórki do wprowadzania danych do całkowitej wielkosci pola filtra" )
    ]
    public double InputPartToFieldRatio
    {
      get;
      set;
    } = 0.5;

    #endregion

    /// <summary>
    /// Wyświetlane grupy  <see cref="FilterGroupDefinition"/> z ich filtrami
    /// </summary>
    private readonly Dictionary<Guid, List<StandardField>> _filtersAndGroups = new Dictionary<Guid, List<StandardField>>();

    /// <summary>
    /// Lista filtrów widocznych na zakładce filtrowania
    /// </summary>
    protected List<IFilterField> Fields = new List<IFilterField>();

    /// <summary>
    /// Ustawienie i pobranie trybu wyświetlenia strony
    /// </summary>
    public DisplayMode DisplayMode
    {
      get;
      set;
    }

    #region Konstruktor

    /// <summary>
    /// Konstruktor
    /// </summary>
    public FilterView()
    {
      // Child controls must exist at construction, because the visibility setters and
      // AddParsedSubObject rely on them.
      BuildControlTree();
    }

    #endregion

    /// <summary>
    /// Inicjalizuje kontrolkę, tu przyłączane są zdarzenia
    /// </summary>
    /// <param name="e"></param>
    protected override void OnInit( EventArgs e )
    {
      base.OnInit( e );

      // Handlers are attached in OnInit so that postback click events get raised; attaching them
      // later would lose the click.
      AddSearchClickHandle();
      AddResetListClickHandle();
    }

    /// <summary>
    /// Wykonuje się przed renderowaniem kontrolki.
    /// Tutaj binduką się kontrolki filtrów.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPreRender( EventArgs e )
    {
      // Fields are bound just before the base PreRender, so their values are current when
      // rendered.
      foreach ( StandardField filter in _filtersAndGroups.Values.SelectMany( list => list ) )
        filter.DataBind();
      base.OnPreRender( e );

      // The script key includes ClientID, which registers the key handler once per panel instance.
      JsArgumentsHelper.AddSimpleJs(
        Page,
        "SearchPanel_" + ClientID,
        "$(function() { $('#" + ClientID + "').keyup(clickButton); });"
      );
    }

    #region Obsługa zdarzeń

    /// <summary>
    /// Wybór przycisku powoduje wywołanie zdarzenia SearchClick
    /// </summary>
    private void MBtSearchButtonClick( object sender, EventArgs e )
    {
      ActionEventArgs args = new ActionEventArgs();
      // AdditionalAction can cancel the search by setting args.Search to false. With no handler,
      // the search always proceeds.
      if ( AdditionalAction != null )
        AdditionalAction( this, args );
      if ( AdditionalAction == null || args.Search )
        if ( SearchClick != null )
          SearchClick( this, new EventArgs() );
    }

    /// <summary>
    /// Wybór przycisku "Resetuj listę" powoduje wywołanie zdarzenia ResetListClick
    /// </summary>
    private void MBtResetListButtonClick( object sender, EventArgs e )
    {
      if ( ResetListClick != null )
        ResetListClick( this, new EventArgs() );
    }

    #endregion

    #region Implementacja IFilterView

    /// <summary>
    /// Ustawia wszystkie grupy filtrowania
    /// </summary>
    public void SetGroups( List<FilterGroupDefinition> groups )
    {
      // Group Ids must be unique, because ToDictionary throws on duplicates. SetGroups must run
      // before AddFilterField and RenderGroups.
      _groups = groups.ToDictionary( ( FilterGroupDefinition group ) => group.Id, ( FilterGroupDefinition group ) => group );
    }

    /// <summary>
    /// Dodaje filtr do listy filtrów w odpowiedniej grupie
    /// </summary>
    private void AddFilterToGroup( StandardField standardField, Guid groupId )
    {
      List<StandardField> fieldList;
      if ( !_filtersAndGroups.TryGetValue( groupId, out fieldList ) )
      {
        fieldList = new List<StandardField>();
        _filtersAndGroups.Add( groupId, fieldList );
      }
      fieldList.Add( standardField );
    }

    /// <summary>
    /// Renderuje grupy filtrów
    /// </summary>
    public void RenderGroups( bool isHorizontalLayout )
    {
      // Only groups that have at least one filter are rendered, and they appear in the order given
      // to SetGroups.
      IEnumerable<KeyValuePair<Guid, FilterGroupDefinition>> groupsWithFilters = _groups.Where(( KeyValuePair<Guid, FilterGroupDefinition> filterGroupDefinition ) => _filtersAndGroups.ContainsKey( filterGroupDefinition.Key ) );
      foreach ( var filterGroupDefinition in groupsWithFilters )
      {
        RenderGroup( InputsPlaceHolder, filterGroupDefinition.Value, isHorizontalLayout );
      }
    }

    /// <summary>
    /// Dodaje pole filtra do jego grupy
    /// </summary>
    /// <param name="filterField"></param>
    public virtual void AddFilterField( StandardField filterField )
    {
      filterField.EnableViewState = true;
      // Throws KeyNotFoundException if the flavour's GroupId was not passed to SetGroups.
      FilterGroupDefinition groupDefinition = _groups[filterField.Flavour.GroupId];
      AddFilterToGroup( filterField, groupDefinition.Id );
    }

    public void AddSubFilterControl( Control subFilter )
    {
      // Sub-filter controls go into the action placeholder, which renders right after the filter
      // inputs.
      ActionButtonsPlaceHolder.Controls.Add( subFilter );
    }

    /// <summary>
    /// Zdarzenie zachodzi po wybraniu przycisku "Szukaj"
    /// </summary>
    public event EventHandler SearchClick;

    /// <summary>
    /// Zdarzenie zachodzi po wybraniu przycisku "Resetuj listę"
    /// </summary>
    public event EventHandler ResetListClick;

    /// <summary>
    /// Zdarzenie zachodzi po wybraniu przycisku "Szukaj"
    /// </summary>
    public event EventHandler<ActionEventArgs> AdditionalAction;

    #endregion
    
    /// <summary>
    /// Pobiera indentyfikatory formantów dla danego kontenera uporządkowane wg zadanego indeksu.
    /// </summary>
    public List<string> GetTabOrderSortedControlIds()
    {
      List<string> clientIds = new List<string>();

      // The order returned is the search button, then the reset button, and hidden buttons are
      // left out.
      if ( SearchButton.Visible )
        clientIds.Add( SearchButton.ClientID );

      if ( ResetListButton.Visible )
        clientIds.Add( ResetListButton.ClientID );

      return clientIds;
    }

    private PlaceHolder PrepareFilterControl( StandardField filterField, bool firstInRow, int bootstrapColumns, bool isHorizontalLayout )
    {
      PlaceHolder placeHolder = new PlaceHolder();

      // Fields that do not render only an input field produce an empty placeholder.
      if ( filterField.RendersOnlyInputField )
      {
        IFieldRenderDataProvider fieldRenderDataProvider = filterField;
        string title = DynamicValue.GetValueOrDefault( fieldRenderDataProvider.Title, Parent as IDynamicValueContext, string.Empty );
        

        FieldTemplateContainer fieldTemplateContainer = new FieldTemplateContainer( new Size( 1 ), RowIndex, filterField.ClientID, title, fieldRenderDataProvider.LabelCellCssClass, fieldRenderDataProvider.InputCellCssClass, firstInRow, isHorizontalLayout );
        // Dictionary and SQL list fields get the combo start template; all other fields get the
        // default one.
        if ( filterField is SdmDicListField || filterField is SqlSelectableListField )
          fieldTemplateContainer.InstantiateComboStartTemplate( bootstrapColumns );
        else
          fieldTemplateContainer.InstantiateDefaultStartTemplate( bootstrapColumns );
        placeHolder.Controls.Add( fieldTemplateContainer );
        placeHolder.Controls.Add( filterField );
        // A second container is needed for the closing markup, because the field itself must sit
        // between the start and end templates.
        FieldTemplateContainer fieldTemplateContainer2 = new FieldTemplateContainer( new Size( 1 ), RowIndex, filterField.ClientID, title, fieldRenderDataProvider.LabelCellCssClass, fieldRenderDataProvider.InputCellCssClass, firstInRow, isHorizontalLayout );
        fieldTemplateContainer2.InstantiateDefaultEndTemplate();
        placeHolder.Controls.Add( fieldTemplateContainer2 );
      }

      return placeHolder;
    }

    #region Budowanie kontrolek

    /// <summary>
    /// Inicjalizuje i konfiguruje kontrolkę zawierającą listę pól filtrowania
    /// </summary>
    private void BuildInputs()
    {
      InputsPlaceHolder = new PlaceHolder();
      InputsPlaceHolder.ApplyStyleSheetSkin( Page );
      InputsPlaceHolder.ID = "m_phInputs";
      InputsPlaceHolder.EnableViewState = true;
    }

    /// <summary>
    /// Inicjalizuje i konfiguruje kontrolkę zawierającą przyciski akcji: wyszukiwania i reset listy
    /// </summary>
    private void BuildActionButtons()
    {
      ActionButtonsPlaceHolder = new PlaceHolder();
      ActionButtonsPlaceHolder.ApplyStyleSheetSkin( Page );
      ActionButtonsPlaceHolder.ID = "m_phActionButtons";
      ActionButtonsPlaceHolder.EnableViewState = true;
    }

    /// <summary>
    /// Inicjalizuje i konfiguruje kontrolkę przycisku wyszukiwania
    /// </summary>
    private void BuildSearchButton()
    {
      this.SearchButton = new LinkButtonWithIcon();
      this.SearchButton.ApplyStyleSheetSkin( Page );
      this.SearchButton.ID = "m_btSearch";
      this.SearchButton.EnableViewState = false;
    }

    /// <summary>
    /// Inicjalizuje i konfiguruje kontrolę przycisku resetowania listy
    /// </summary>
    private void BuildResetListButton()
    {
      this.ResetListButton = new LinkButtonWithIcon();
      this.ResetListButton.ApplyStyleSheetSkin( Page );
      this.ResetListButton.ID = "m_btResetList";
      this.ResetListButton.EnableViewState = false;
    }

    /// <summary>
    /// Uruchamia operacje inicjalizacji i konfiguracji niezbędnych kontrolek
    /// </summary>
    private void BuildControlTree()
    {
      BuildInputs();
      BuildSearchButton();
      BuildResetListButton();
      BuildActionButtons();

      // This order fixes the Controls indexes 0 to 3 that RenderControl relies on.
      this.AddParsedSubObject( this.InputsPlaceHolder );
      this.AddParsedSubObject( this.ActionButtonsPlaceHolder );
      this.AddParsedSubObject( this.SearchButton );
      this.AddParsedSubObject( this.ResetListButton );

      // Rendering is replaced by RenderControl, so only the markup written there reaches the page.
      this.SetRenderMethodDelegate( this.RenderControl );
    }

    /// <summary>
    /// Dodaje obsługę zdarzenia kliknięcia przycisku wyszukiwania
    /// <seealso cref="MBtSearchButtonClick"/>
    /// </summary>
    protected virtual void AddSearchClickHandle()
    {
      this.SearchButton.Click += new EventHandler( MBtSearchButtonClick );
    }

    /// <summary>
    /// Dodaje obsługę zdarzenia kliknięcia przycisku reset listy
    /// <seealso cref="MBtResetListButtonClick"/>
    /// </summary>
    protected virtual void AddResetListClickHandle()
    {
      this.ResetListButton.Click += new EventHandler( MBtResetListButtonClick );
    }

    private void RenderGroup( Control searchPanel, FilterGroupDefinition filterGroupDefinition, bool isHorizontalLayout )
    {
      // The counter makes each group's table id unique within the control, for example ClientID_0
      // and ClientID_1.
      string tableId = ClientID + "_" + ( _tableId++ );
      
      if ( !filterGroupDefinition.VisibleAsGroup )
      {  
        RenderFilters( searchPanel, filterGroupDefinition, tableId, isHorizontalLayout );
      }
      else
      {
        Panel panel = new Panel { CssClass = "CSS_CollapsibleContainer" };
        HiddenField hiddenField = new HiddenField();
        panel.Controls.Add( hiddenField );
        Panel panel2 = new Panel
        {
          CssClass = "CSS_Container_Root_Title",
        };
        Panel ptbutton = new Panel();
        panel2.Controls.Add( new LiteralControl( HttpUtility.HtmlEncode( DynamicValue.GetValueOrDefault( filterGroupDefinition.Title, Parent as IDynamicValueContext, string.Empty ) ) ) );
        panel2.Controls.Add( ptbutton );
        panel.Controls.Add( panel2 );
        UserControl content = new UserControl();
        Panel contentContainer = new Panel { ID = tableId, ClientIDMode = ClientIDMode.Static };
        contentContainer.Controls.Add( content );
        panel.Controls.Add( contentContainer );

        RenderFilters( content, filterGroupDefinition, tableId, isHorizontalLayout );
        searchPanel.Controls.Add( panel );
        panel2.Attributes[ "onclick" ] = "return VBP.HideElement('" + tableId + "', '" + hiddenField.ClientID + "');";
        bool expanded = !filterGroupDefinition.Collapsed;
        // The posted hidden value overrides the configured Collapsed setting, so the state the
        // user chose survives postbacks.
        string postedValue = Page.Request.Params[hiddenField.UniqueID];
        if ( postedValue != null )
        {
          // Both "1" and "True" count as expanded; any other posted value collapses the group.
          expanded = postedValue == "1" || postedValue == "True";
        }
        hiddenField.Value = expanded.ToString( CultureInfo.InvariantCulture );
        ptbutton.CssClass = "CSS_ShowHideButton";
        if ( !expanded )
          panel.CssClass += " collapsed";
      }
    }

    private void RenderFilters( Control parentControl, FilterGroupDefinition filterGroupDefinition, string tableId, bool isHorizontalLayout )
    {
      int columnNumber = filterGroupDefinition.FilterColumnNumber;
      List<StandardField> list = _filtersAndGroups[filterGroupDefinition.Id].Where( ( StandardField x ) => x.IsVisible ).ToList();
      // Example: 7 visible fields in 3 columns gives 3 rows and 12/3 = 4 grid units per field. A
      // column number that does not divide 12 rounds down, and 0 divides by zero.
      int num = (int)Math.Ceiling( list.Count / (double)columnNumber );
      int columns = 12 / columnNumber;
      int num2 = 0;

      for ( int i = 0; i < num; i++ )
      {
        for ( int j = 0; j < columnNumber; j++ )
        {
          if ( num2 < list.Count )
            parentControl.Controls.Add( PrepareFilterControl( list[num2], j == 0, columns, isHorizontalLayout ) );

          num2++;
        }
      }
    }

    #endregion

    private void RenderControl( HtmlTextWriter htmlTextWriter, Control control )
    {
      // Nothing is rendered when every child placeholder and button has no children of its own.
      if ( !control.Controls.OfType<Control>().All( ( Control c ) => c.Controls.Count == 0 ) )
      {
        // The CSS classes are applied at render time so that themed or late-set values take
        // effect.
        SearchButton.CssClass = SearchButtonCssClass;
        ResetListButton.CssClass = ResetListButtonCssClass;

        htmlTextWriter.Write( "<div id=\"{0}\" class=\"portlet a-filters\">", ClientID );

        htmlTextWriter.Write( "<div class=\"portlet-content row\">" );
        control.Controls[ 0 ].RenderControl( htmlTextWriter ); //wyświetlenie listy pól filtrowania
        control.Controls[ 1 ].RenderControl( htmlTextWriter ); //wyświetlenie dodatkowych kontrolek akcji
        htmlTextWriter.Write( "</div>" );

        htmlTextWriter.Write( "<div class=\"portlet-footer\">" );
        control.Controls[ 2 ].RenderControl( htmlTextWriter ); //wyświetlenie przycisku wyszukiwania
        control.Controls[ 3 ].RenderControl( htmlTextWriter ); //wyświetlenie przycisku resetowania listy
        htmlTextWriter.Write( "</div>" );

        htmlTextWriter.Write( "</div>" );
      }
    }
  }

  #endregion
}

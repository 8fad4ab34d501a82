/*
 * Hosts the profile editing page: a tab control whose first tab holds a ProfileDetails control and
 * whose second holds ProfileRoles, plus a return button below it. On the first request InitControl
 * reads ProfileId, AccountId and Editable from the navigation arguments and stores them in view
 * state. On every request OnLoad copies these values down to both child controls, because
 * ProfileRoles does not keep all of them itself. ProfileDetails reports saved profiles back
 * through two callbacks that update ProfileId and AppId, and OnPreRender shows the roles tab only
 * once ProfileId is positive.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.Framework;
using RentaRel.Framework.Log;

using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.WebControls;
using Role.ServiceLayer;
using Role.ServiceLayer.Interfaces;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.Role.Resources;
using TabControl = RentaRel.Framework.Web.WebControls.TabControl;
using TabControlItem = RentaRel.Framework.Web.WebControls.TabControlItem;

namespace RentaRel.Identity.Provider.WebControls.Role.Profile
{
   /// <summary>
   /// Profile Details Control
   /// </summary>
   [ToolboxData("<{0}:ProfileEdit runat=server></{0}:ProfileEdit>")]
   public class ProfileEdit : NavigableMessageControl
   {
      /// <summary>
      /// Resolves the service through ObjectBuilder on every access; nothing is cached in the
      /// control.
      /// </summary>
      public static IProfileServices ProfileService
      {
         get
         {
            return RentaRel.Framework.ObjectBuilder.GetInstance<IProfileServices>();
         }
      }

      #region Tabs

      private readonly TabControl m_ProfileDetailsTc;
      private readonly TabControlItem m_ProfileDataTab = new TabControlItem();
      private readonly TabControlItem m_ProfileRolesTab;
      #endregion

      #region Buttons

      private readonly Button m_ReturnButton;
      #endregion

      #region Controls

      private readonly ProfileDetails m_ProfileDetails;
      private readonly ProfileRoles m_ProfileRoles;
      #endregion

      #region Properties

      #region Style Properties

      public string ButtonStyle { get; set; }
      public string LabelStyle { get; set; }
      public string TextBoxStyle { get; set; }
      #endregion


      /// <summary>
      /// Kept in view state so it survives postbacks; -1 means nothing has been stored yet, which
      /// is also how a new profile starts.
      /// </summary>
      public int ProfileId
      {
         get { return ViewState["ProfileId"] == null ? -1 : (int)ViewState["ProfileId"]; }
         set { ViewState["ProfileId"] = value; }
      }

      public int AccountId
      {
         get { return ViewState["AccountId"] == null ? -1 : (int)ViewState["AccountId"]; }
         set { ViewState["AccountId"] = value; }
      }

      public int AppId
      {
         get { return ViewState["AppId"] == null ? -1 : (int)ViewState["AppId"]; }
         set { ViewState["AppId"] = value; }
      }

      /// <summary>
      /// Editable
      /// </summary>
      public bool Editable
      {
         // Reads as false until a value is stored, so a page that never sets it is read-only.
         get { return ViewState["Editable"] != null && (bool) ViewState["Editable"]; }
         set { ViewState["Editable"] = value; }
      }

      #endregion

      /// <summary>
      /// Create Controls
      /// </summary>
      public ProfileEdit()
      {
         // Children are created once here, not in CreateChildControls, so the handlers attached in
         // OnInit and the values pushed in OnLoad reach the same instances that are later placed
         // in the layout.
         m_ProfileDetailsTc = new TabControl();
         m_ProfileDataTab = new TabControlItem();
         m_ProfileRolesTab = new TabControlItem();

         m_ProfileDetails = new ProfileDetails();
         m_ProfileRoles = new ProfileRoles();

         m_ReturnButton = new Button();

         LabelStyle = "CSS_Label";
         ButtonStyle = "CSS_Button";
         TextBoxStyle = "CSS_TextBox";
      }

      protected override void CreateChildControls()
      {
         base.CreateChildControls();

         var outerTable = new Table();
         outerTable.Width = new Unit(100, UnitType.Percentage);
         outerTable.Style[HtmlTextWriterStyle.TextAlign] = "left";
         outerTable.Width = new Unit(100, UnitType.Percentage);
         outerTable.CellSpacing = 2;
         outerTable.CellPadding = 2;
         #region Details

         TableRow outerRow;
         TableCell outerCell;
         outerRow = new TableRow();
         outerCell = new TableCell {Width = new Unit(100, UnitType.Percentage)};

         // The data tab is added first and the roles tab second; whether the roles tab shows is
         // decided later, in OnPreRender.
         m_ProfileDataTab.Title = PolishResources.ProfileData;
         m_ProfileDataTab.Controls.Add(m_ProfileDetails);
         m_ProfileDetailsTc.Controls.Add(m_ProfileDataTab);

         m_ProfileRolesTab.Title = PolishResources.ProfileRoles;
         m_ProfileRolesTab.Controls.Add(m_ProfileRoles);
         m_ProfileDetailsTc.Controls.Add(m_ProfileRolesTab);

         outerCell.Controls.Add(m_ProfileDetailsTc);
         outerRow.Cells.Add(outerCell);
         outerTable.Rows.Add(outerRow);
         #endregion
         #region Return button

         outerRow = new TableRow();
         outerCell = new TableCell();
         outerCell.Width = new Unit(100, UnitType.Percentage);
         outerCell.HorizontalAlign = HorizontalAlign.Right;

         // A fixed ID keeps the button's postback name stable, so its Click event is raised on the
         // next request.
         m_ReturnButton.ID = "m_returnButton";
         m_ReturnButton.Text = PolishResources.Return;
         m_ReturnButton.CssClass = ButtonStyle;
         outerCell.Controls.Add(m_ReturnButton);
         outerRow.Cells.Add(outerCell);
         outerTable.Rows.Add(outerRow);

         #endregion


         Controls.Add(outerTable);
      }


      public override void InitControl(QueryArgNavigation a_navigationArg)
      {
         base.InitControl(a_navigationArg);

         // Query values are read only on the first request; on postbacks view state already holds
         // them, and rereading them would replace ids that the save callbacks stored.
         if (Page.IsPostBack)
         {
            return;
         }

         bool editable;
         // An absent or unparseable value leaves editable false.
         bool.TryParse(a_navigationArg.Params["Editable"], out editable);

         int profileId;
         // Example: "12" gives 12 and loads profile 12 to take its application id; "abc" gives -1;
         // "0" stays 0 with no lookup, and AppId keeps its default of -1.
         if (!int.TryParse(a_navigationArg.Params["ProfileId"], out profileId))
         {
            profileId = -1;
         }
         else if (profileId > 0)
         {
            var profileDT = ProfileService.GetById(profileId);
            AppId = profileDT.Application.Id;
         }


         int accountId;
         if (!int.TryParse(a_navigationArg.Params["AccountId"], out accountId))
         {
            accountId = -1;
         }

         // Stored together into view state so OnLoad can push them to the children on this and
         // later requests.
         ProfileId = profileId;
         AccountId = accountId;
         Editable = editable;
      }

      protected override void OnInit(EventArgs a_e)
      {
         base.OnInit(a_e);
         // Attached in OnInit, before postback events are raised, so clicks and saves from the
         // children reach this control.
         m_ReturnButton.Click += ReturnButtonClick;
         m_ProfileDetails.SaveNewProfile += SaveNewProfile;
         m_ProfileDetails.SaveExistUserProfile = SaveExistUserProfile;
      }

      protected override void OnLoad(EventArgs a_e)
      {
         base.OnLoad(a_e);
         // Runs on every request because ProfileRoles keeps ProfileId, AccountId and Editable in
         // plain properties that do not survive a postback.
         m_ProfileDetails.ProfileId = m_ProfileRoles.ProfileId = ProfileId;
         m_ProfileDetails.AccountId = m_ProfileRoles.AccountId = AccountId;
         m_ProfileDetails.AppId = m_ProfileRoles.AppId = AppId;
         m_ProfileDetails.Editable = m_ProfileRoles.Editable = Editable;
      }

      protected override void OnPreRender(EventArgs a_e)
      {
         base.OnPreRender(a_e);
         // The roles tab is hidden and its control disabled until a profile exists: -1 for a new
         // profile hides it, while a save that sets ProfileId to 5 shows it in the same response.
         m_ProfileRolesTab.Visible = m_ProfileRoles.Enabled = ProfileId > 0;
      }

      private void ReturnButtonClick(object a_sender, EventArgs a_e)
      {
         // Steps back with empty arguments, so nothing from this page is passed to the previous
         // one.
         MovePrev(new QueryArgNavigation());
      }

      private void SaveNewProfile(int a_profileId, int a_appId)
      {
         // Called by ProfileDetails after it creates a profile; storing the new ids lets
         // OnPreRender reveal the roles tab and the next OnLoad hand them to ProfileRoles.
         ProfileId = a_profileId;
         AppId = a_appId;
      }

      private void SaveExistUserProfile(int a_profileId, int a_appId)
      {
         ProfileId = a_profileId;
         AppId = a_appId;
      }
   }
}

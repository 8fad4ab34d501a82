/*
 * Renders and handles a form for creating or editing one profile of an account: application, name,
 * type, description and active-from/active-to dates, laid out in a table that the constructor
 * builds. ProfileId selects the mode. A negative id shows an application drop-down filled with the
 * account's available applications. Any other id shows the application name and loads the stored
 * profile into the fields on the first request. PreRender sets enabled state from Editable, then
 * binds the type options, then fills values, so the stored type can be selected among options that
 * already exist. Saving validates dates and primary-profile overlap through the profile service,
 * then updates or creates the profile and reports the ids through SaveExistUserProfile or
 * SaveNewProfile, with service errors turned into user messages by domain-event handlers.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Role.ServiceLayer;
using Role.ServiceLayer.Interfaces;
using RentaRel.Framework;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;
using RentaRel.Identity.Provider.WebControls.Role.Resources;
using RentaRel.Identity.Provider.WebControls.Role.Utils;
using Vip.DomainModel.Events;
using Vip.DomainModel.Role;

using Label = System.Web.UI.WebControls.Label;
using Image = System.Web.UI.WebControls.Image;

#endregion

namespace RentaRel.Identity.Provider.WebControls.Role.Profile
{
    public partial class ProfileDetails : ClaimDrivenControl
    {
        /// <summary>
        /// Callbacks called after a successful save with (profile id, application id):
        /// SaveNewProfile after a create, SaveExistUserProfile after an update. They are invoked
        /// directly, so the host must assign the one matching the mode before a save reaches that
        /// point, because invoking a null delegate this way throws.
        /// </summary>
        public Action<int, int> SaveNewProfile;
        public Action<int, int> SaveExistUserProfile;


        #region Css style attributes

        /// <summary>
        /// Set css style for label.
        /// </summary>
        public string LabelStyle { set; get; }
        /// <summary>
        /// Set css style for TextBox.
        /// </summary>
        public string TextBoxStyle { set; get; }
        /// <summary>
        /// Set css style for DropDownList.
        /// </summary>
        public string DropDownStyle { set; get; }
        /// <summary>
        /// Set css style for Button.
        /// </summary>
        public string ButtonStyle { set; get; }

        #endregion

        #region Controls

        /// <summary>
        /// Applied in OnPreRender after SetEnableProperty, so when true it hides the save button
        /// even if Editable made it visible.
        /// </summary>
        public bool HiddenActionButton { get; set; }
        protected TextBox m_ProfNameTb;
        protected TextBoxControl m_ProfDescTb;
        protected DropDownListControl m_ProfTypeCb;
        protected DatePickerControl m_ProfDateActiveTo;
        protected DatePickerControl m_ProfDateActiveFrom;
        protected Label m_AppNameLb;
        protected DropDownListControl m_AppCb;
        protected Panel m_EditPanel;
        protected Button m_SaveButton;
        protected ReadOnlyControl m_readOnly;
        protected TooltipControl m_tooltp;
        protected Image m_image;
        #endregion




        /// <summary>
        /// A negative value means create mode for SetEnableProperty, BindData and FillControls,
        /// while SaveData takes the edit branch only for values above zero. After a create,
        /// SaveData replaces it with the new profile's id.
        /// </summary>
        public int ProfileId { get; set; }
        public int AccountId { get; set; }
        public int AppId { get; set; }

        /// <summary>
        /// Read in SetEnableProperty on every PreRender: it drives the save button's visibility and
        /// the enabled or read-only state of the inputs.
        /// </summary>
        public bool Editable { get; set; }


        /// <summary>
        /// Resolved through ObjectBuilder on every access rather than held in a field, so a single
        /// SaveData call performs several separate resolutions.
        /// </summary>
        public static IProfileServices ProfileService
        {
            get { return ObjectBuilder.GetInstance<IProfileServices>(); }
        }

        public static IAppServices AppService
        {
            get { return ObjectBuilder.GetInstance<IAppServices>(); }
        }

        #region Error messages

        /// <summary>
        /// Each delegate only adds a user message built from resource text. SaveData and
        /// FillControls register them as domain-event handlers around service calls, so a service
        /// can report a specific failure without knowing about this control.
        /// </summary>
        readonly Action m_error, m_saved, m_empty_name, DateToLessThanDateFrom, DateToLessThan1900, DateFromLessThan1900, DateFromHasToBeFilled;

        #endregion

        public ProfileDetails()
        {
            // The style defaults must be set before CreateMyChildControls, which copies these
            // strings into the child controls. A style assigned later, for example from markup,
            // does not reach controls that were already styled.
            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
            DropDownStyle = "CSS_DropDown";
            m_readOnly = new ReadOnlyControl();
            m_ProfNameTb = new TextBox();
            m_ProfDescTb = new TextBoxControl();
            m_AppNameLb = new Label();
            m_tooltp = new TooltipControl();
            m_image = new Image();
            m_AppCb = new DropDownListControl();
            m_ProfTypeCb = new DropDownListControl();

            m_ProfDateActiveTo = new DatePickerControl();
            m_ProfDateActiveTo = new DatePickerControl { DisplayMode = RentaRel.Framework.Web.Core.WebControls.DatePickerDisplayModes.Range };
            m_ProfDateActiveFrom = new DatePickerControl { DisplayMode = RentaRel.Framework.Web.Core.WebControls.DatePickerDisplayModes.Range };

            m_EditPanel = new Panel();
            m_SaveButton = new Button();
            // The child tree is built in the constructor, so the controls exist before OnInit runs
            // and before posted values are loaded.
            CreateMyChildControls();

            m_error = () =>
            {
                AddMessage(PolishResources.ErrorOccuredMsg, VALIDATOR_TYPE.RETURN_TO_USER);
            };

            m_saved = () =>
            {
                AddMessage(PolishResources.SaveCompleted, VALIDATOR_TYPE.RESULT_OK);
            };

            DateToLessThanDateFrom = () =>
            {
                var temp = PolishResources.Date + " '" + PolishResources.ActiveTo + "' " + PolishResources.HasToBeGraterOrEqualThan + " " + PolishResources.Date2 + " '" + PolishResources.ActiveFrom + "'.";

                AddMessage(temp, VALIDATOR_TYPE.RETURN_TO_USER);                
            };

            DateToLessThan1900 = () =>
            {
                var temp = PolishResources.Date + " '" + PolishResources.ActiveTo + "' " + PolishResources.HasToBeGraterOrEqualThan + " 1900-01-01.";

                AddMessage(temp, VALIDATOR_TYPE.RETURN_TO_USER);                
            };

            DateFromLessThan1900 = () =>
            {
                AddMessage(PolishResources.Date + " '" + PolishResources.ActiveFrom + "' " + PolishResources.HasToBeGraterOrEqualThan + " 1900-01-01.", VALIDATOR_TYPE.RETURN_TO_USER);
            };

            DateFromHasToBeFilled = () =>
            {
                AddMessage(PolishResources.Date + " '" + PolishResources.ActiveFrom + "' " + PolishResources.HasToBeChoosed + ".", VALIDATOR_TYPE.RETURN_TO_USER);
            };

            m_empty_name = () => AddMessage(PolishResources.FillField + "'" + PolishResources.ProfileName + "'", VALIDATOR_TYPE.RETURN_TO_USER);
        }


        /// <summary>
        /// Create controls: panels, labels, buttons
        /// </summary>
        protected void CreateMyChildControls()
        {
            m_EditPanel.ID = "m_editPanel";
            m_EditPanel.Width = new Unit(100, UnitType.Percentage);
            m_EditPanel.Style[HtmlTextWriterStyle.TextAlign] = "left";
            Table tableEdit = new Table();
            tableEdit.Width = new Unit(100, UnitType.Percentage);
            tableEdit.Style[HtmlTextWriterStyle.TextAlign] = "left";
            tableEdit.Width = new Unit(100, UnitType.Percentage);
            tableEdit.CellSpacing = 2;
            tableEdit.CellPadding = 2;


            TableRow tr = new TableRow();
            TableCell tc = new TableCell();
            tc.CssClass = "CSS_TextReq";
            tc.HorizontalAlign = HorizontalAlign.Left;
            tc.Width = new Unit(20, UnitType.Percentage);
            Label l1 = new Label();
            l1.Text = PolishResources.ApplicationName + "&nbsp;*:";

            // TrimEnd('/') stops a double slash at the site root. An application path of "/" gives
            // "/Images/icon_help.png", and "/app" gives "/app/Images/icon_help.png".
            m_image.ImageUrl = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/Images/icon_help.png";
            m_image.ID = "helpImage";

            m_tooltp.Title = PolishResources.Help;
            m_tooltp.Text = PolishResources.ShowOnlyApplicationConnectedWithAccount;

            tc.Controls.Add(l1);
            tc.Controls.Add(m_tooltp);
            tc.Controls.Add(m_image);
            tr.Cells.Add(tc);

            tc = new TableCell();
            tc.Width = new Unit(33, UnitType.Percentage);
            m_AppNameLb.ID = "m_AppNameLb";
            m_AppNameLb.Visible = false;
            m_AppNameLb.Width = new Unit(98, UnitType.Percentage);
            m_AppNameLb.CssClass = LabelStyle;

            m_AppCb.ID = "m_AppCb";
            m_AppCb.Visible = false;
            m_AppCb.Width = new Unit(98, UnitType.Percentage);
            tc.Controls.Add(m_AppNameLb);
            tc.Controls.Add(m_AppCb);
            // The layout has four columns: a label column plus this cell spanning three, so the
            // application selector or name takes the rest of the row.
            tc.ColumnSpan = 3;
            tr.Cells.Add(tc);
            m_AppNameLb.CssClass = LabelStyle;
            tableEdit.Rows.Add(tr);

            tr = new TableRow();
            tc = new TableCell();
            tc.CssClass = "CSS_TextReq";
            tc.Width = new Unit(20, UnitType.Percentage);
            l1 = new Label();
            l1.Width = new Unit(100, UnitType.Percentage);
            l1.Text = PolishResources.ProfileName + " *:";
            tc.Controls.Add(l1);
            tr.Cells.Add(tc);

            m_ProfNameTb.ID = "m_ProfNameTb";
            m_ProfNameTb.Width = new Unit(98, UnitType.Percentage);
            m_ProfNameTb.CssClass = TextBoxStyle;
            m_ProfNameTb.MaxLength = 30;
            tc = new TableCell();
            tc.CssClass = LabelStyle;
            tc.Width = new Unit(35, UnitType.Percentage);
            tc.Controls.Add(m_ProfNameTb);
            tr.Cells.Add(tc);

            tc = new TableCell();
            tc.CssClass = "CSS_TextReq";
            tc.Width = new Unit(15, UnitType.Percentage);
            l1 = new Label();
            l1.Width = new Unit(100, UnitType.Percentage);
            l1.Text = PolishResources.ProfileType + " *:";
            tc.Controls.Add(l1);
            tr.Cells.Add(tc);

            m_ProfTypeCb.ID = "m_ProfTypeCb";
            m_ProfTypeCb.Width = new Unit(100, UnitType.Percentage);
            // The type drop-down sits inside a ReadOnlyControl, which SetEnableProperty switches
            // through IsReadOnly instead of setting Enabled on the drop-down itself.
            m_readOnly.Controls.Add(m_ProfTypeCb); 
            tc = new TableCell();
            tc.CssClass = LabelStyle;
            tc.Width = new Unit(35, UnitType.Percentage);
            tc.Controls.Add(m_readOnly);
            tr.Cells.Add(tc);

            tableEdit.Rows.Add(tr);

            tr = new TableRow();
            tc = new TableCell();
            tc.CssClass = LabelStyle;
            tc.VerticalAlign = VerticalAlign.Top;
            l1 = new Label();
            l1.Width = new Unit(100, UnitType.Percentage);
            l1.Text = PolishResources.Description+":";
            tc.Controls.Add(l1);
            tr.Cells.Add(tc);

            m_ProfDescTb.ID = "m_ProfDescTb";
            m_ProfDescTb.Height = new Unit(100, UnitType.Pixel);
            m_ProfDescTb.Width = new Unit(100, UnitType.Percentage);
            m_ProfDescTb.CssClass = TextBoxStyle;
            // IsEnabled is read once here at construction. SetEnableProperty overwrites this with
            // Editable on every PreRender.
            m_ProfDescTb.Enabled = this.IsEnabled;

            m_ProfDescTb.MaxLength = 50;
            m_ProfDescTb.TextMode = TextBoxMode.MultiLine;
            m_ProfDescTb.Wrap = true;
            tc = new TableCell();
            tc.CssClass = LabelStyle;
            tc.ColumnSpan = 3;
            tc.Controls.Add(m_ProfDescTb);
            tr.Cells.Add(tc);
            tableEdit.Rows.Add(tr);


            tr = new TableRow();
            tc = new TableCell();
            tc.CssClass = "CSS_TextReq";
            l1 = new Label();
            l1.Width = new Unit(100, UnitType.Percentage);
            l1.Text = PolishResources.ActiveFrom + " *:";
            tc.Controls.Add(l1);
            tr.Cells.Add(tc);

            m_ProfDateActiveFrom.ID = "m_ProfDateActiveFrom";
            // Both pickers use the same lower bound of one year before the application clock's
            // current time, taken when the control is constructed.
            m_ProfDateActiveFrom.MinDate = RentaRel.Framework.Environment.DateTimeApp.Now.AddMonths(-12);
            m_ProfDateActiveFrom.Width = new Unit(98d, UnitType.Percentage);
            tc = new TableCell();
            tc.CssClass = LabelStyle;
            tc.Controls.Add(m_ProfDateActiveFrom);
            tr.Cells.Add(tc);

            tc = new TableCell();
            tc.CssClass = LabelStyle;
            l1 = new Label();
            l1.Width = new Unit(100, UnitType.Percentage);
            l1.Text = PolishResources.ActiveTo + " :";
            tc.Controls.Add(l1);
            tr.Cells.Add(tc);

            m_ProfDateActiveTo.ID = "m_ProfDateActiveTo";
            m_ProfDateActiveTo.MinDate = RentaRel.Framework.Environment.DateTimeApp.Now.AddMonths(-12);
            m_ProfDateActiveTo.Width = new Unit(98d, UnitType.Percentage);
            tc = new TableCell();
            tc.CssClass = LabelStyle;
            tc.Controls.Add(m_ProfDateActiveTo);
            tr.Cells.Add(tc);
            tableEdit.Rows.Add(tr);

            //Buttons
            tr = new TableRow();
            tc = new TableCell();
            tc.Width = new Unit(100, UnitType.Percentage);
            // ColumnSpan 4 stretches the button cell across the full four-column table, and the
            // right alignment puts the button at the row's end.
            tc.ColumnSpan = 4;
            tc.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Right;
            m_SaveButton.ID = "m_saveButton";
            m_SaveButton.Text = PolishResources.Save;
            m_SaveButton.Visible = true;
            m_SaveButton.CssClass = ButtonStyle;            
            tc.Controls.Add(m_SaveButton);
            tr.Cells.Add(tc);
            tableEdit.Rows.Add(tr);


            m_EditPanel.Controls.Add(tableEdit);

            this.Controls.Add(m_EditPanel);
        }

        /// <summary>
        /// Set properties, attach event handlers.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Set in OnInit, once the control tree is in place, so the tooltip is tied to the
            // rendered client id of the help image placed after it.
            m_tooltp.TargetClientID = m_image.ClientID;

            m_SaveButton.Click += new EventHandler(SaveButtonClick);

        }

        /// <summary>
        /// Fill labels, textboxes, etc.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);


            // The order matters. Visibility and enabled state come first. BindData then adds the
            // type and application options. FillControls runs last, so setting SelectedValue finds
            // the stored type among the options.
            SetEnableProperty();

            BindData();

            // Stored values are loaded only on the first request. On a postback the controls keep
            // what the user posted, which SaveData has already read during event handling.
            if (!this.Page.IsPostBack)
            {
                FillControls();
            }

            if (HiddenActionButton)
            {
                m_SaveButton.Visible = !HiddenActionButton;
            }
        }

        /// <summary>
        /// Confirm saving.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SaveButtonClick(object sender, EventArgs e)
        {
            SaveData();
        }

        public void SaveData()
        {
            // The option values are numeric strings ("0", "1", …), and Enum.Parse accepts a
            // numeric string, so "2" becomes the ProfileType member whose value is 2.
            ProfileType profileType = (ProfileType)Enum.Parse(typeof(ProfileType), m_ProfTypeCb.SelectedValue);
            // Each handler is registered for the span of the using chain that wraps the if
            // statement below, so events raised by the service calls inside it add messages to
            // this control.
            using (DomainEvents.Error.Register(m_error))
            using (DomainEvents.ActionSuccess.Register(m_saved))
            using (DomainEvents.RenameErrorEmptyName.Register(m_empty_name))
            using (DomainEvents.DateFromLessThan1900.Register(DateFromLessThan1900))
            using (DomainEvents.DateToLessThan1900.Register(DateToLessThan1900))
            using (DomainEvents.DateToLessThanDateFrom.Register(DateToLessThanDateFrom))
            using (DomainEvents.DateFromHasToBeFilled.Register(DateFromHasToBeFilled))
            if (ProfileService.ValidateDates(m_ProfDateActiveFrom.SelectedDate, m_ProfDateActiveTo.SelectedDate))
            {
                // Edit branch: the application comes from the stored profile rather than from the
                // drop-down, which is hidden in this mode.
                if (ProfileId > 0)
                {
                    // The overlap check runs only for the type whose option value is 0. The
                    // current ProfileId is passed so the profile being edited is excluded from the
                    // search for another primary profile in the same period.
                    if ((Convert.ToInt32(m_ProfTypeCb.SelectedValue) == 0) && ProfileService.AccountHasOtherPrimaryProfileForAppInPeriod(m_ProfDateActiveFrom.SelectedDate, m_ProfDateActiveTo.SelectedDate, ProfileService.GetById(ProfileId).Application.Id, ProfileId, AccountId))
                    {
                        AddMessage(PolishResources.ThereIsPrimaryProfilInSelectedTime, VALIDATOR_TYPE.RETURN_TO_USER);
                        return;
                    }

                    // ActiveFrom is passed through .Value, so it must be set here, while ActiveTo
                    // is passed as a nullable date.
                    ProfileService.Update(ProfileId, m_ProfNameTb.Text, m_ProfDescTb.Text, profileType, m_ProfDateActiveFrom.SelectedDate.Value, m_ProfDateActiveTo.SelectedDate);
                    // AppId is read again from the stored profile after the update, so the
                    // callback receives the profile's real application even on a postback where
                    // FillControls did not run.
                    AppId = ProfileService.GetById(ProfileId).Application.Id;
                    SaveExistUserProfile(ProfileId, AppId);
                }
                else
                {

                    // Create branch: the posted application id is checked against the applications
                    // the account may use, so a value that is not in that list is rejected with a
                    // message.
                    AppId = Convert.ToInt32(m_AppCb.SelectedValue);
                    IEnumerable<ApplicationDT> apps = this.GetAvailableApplications(out _);
                    // All returns true on an empty sequence, so when no application is available
                    // every choice is refused.
                    if (apps.All(app => app.Id != AppId))
                    {
                        AddMessage(PolishResources.NoPermissionToCreateProfileInApplication,VALIDATOR_TYPE.RETURN_TO_USER);
                        return;
                    }

                    // In create mode ProfileId is zero or negative, so no existing profile is
                    // excluded from the overlap search.
                    if ((Convert.ToInt32(m_ProfTypeCb.SelectedValue) == 0) && ProfileService.AccountHasOtherPrimaryProfileForAppInPeriod(m_ProfDateActiveFrom.SelectedDate, m_ProfDateActiveTo.SelectedDate, AppId, ProfileId, AccountId))
                    {
                        AddMessage(PolishResources.ThereIsPrimaryProfilInSelectedTime, VALIDATOR_TYPE.RETURN_TO_USER);
                        return;
                    }

                    ProfileDT sProf = ProfileService.CreateNew(m_ProfNameTb.Text, m_ProfDescTb.Text, profileType,
                        m_ProfDateActiveFrom.SelectedDate.Value, m_ProfDateActiveTo.SelectedDate, AppId,
                        AccountId);
                    {
                        // A null result ends the save with no further message from this method.
                        // Otherwise the new id is stored so that the PreRender of the same request
                        // treats the control as editing that profile.
                        if (sProf != null)
                        {
                            ProfileId = sProf.Id;
                            SaveNewProfile(sProf.Id, AppId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets all controls IsEnabled property.
        /// </summary>
        void SetEnableProperty()
        {
            // The save button follows Editable here, and OnPreRender may hide it again through
            // HiddenActionButton.
            m_SaveButton.Visible = Editable;
            m_ProfDateActiveFrom.Enabled = Editable;
            m_ProfDateActiveTo.Enabled = Editable;
            m_ProfNameTb.Enabled = Editable;
            m_ProfDescTb.Enabled = Editable;
            m_readOnly.IsReadOnly= !Editable;

            // A negative id shows the application drop-down for choosing where to create. Any
            // other id shows the read-only name label that FillControls fills.
            if (ProfileId < 0)
            {
                m_AppNameLb.Visible = false;
                m_AppCb.Visible = true;
            }
            else
            {
                m_AppCb.Visible = false;
                m_AppNameLb.Visible = true;
            }
        }

        /// <summary>
        /// Bind data to controls: DropDownList
        /// </summary>
        void BindData()
        {
            // Enum.GetNames returns names ordered by underlying value, and each option gets its
            // position as its value. For example, the third name gets "2". This matches the
            // (int)ProfileType that FillControls selects and that SaveData parses, as long as the
            // enum values run 0, 1, 2… The first option is added as the default.
            var profiles = Enum.GetNames(typeof(ProfileType));
            var nameValProf = 0;
            foreach (var profName in profiles)
            {
                if (nameValProf == 0)
                {
                    m_ProfTypeCb.AddOptionDefault(nameValProf.ToString(),
                        CommonConsts.ProfileTyp2PolishNames[profName]);
                }
                else
                {
                    m_ProfTypeCb.AddOption(nameValProf.ToString(), CommonConsts.ProfileTyp2PolishNames[profName]);
                }

                nameValProf++;
            }

            // Applications are listed only in create mode. When the account has none, the control
            // adds a notification and hides itself.
            if (ProfileId < 0)
            {


                IEnumerable<ApplicationDT> apps = this.GetAvailableApplications(out int size);
                if (size > 0)
                {
                    foreach (ApplicationDT app in apps)
                    {
                        this.m_AppCb.AddOption(app.Id.ToString(), app.Name);
                    }
                }
                else
                {
                    this.AddMessage(PolishResources.AccountWithoutApp, VALIDATOR_TYPE.NOTIFICATION);
                    this.Visible = false;
                }

            }

        }

        /// <summary>
        /// Only the account id and the base class's ConstraintApplications filter the search, and
        /// total receives the count used by BindData.
        /// </summary>
        private IEnumerable<ApplicationDT> GetAvailableApplications(out int total)
            => AppService.Find(null, AccountId, this.ConstraintApplications, null, null, null, null, out total);

        /// <summary>
        /// Read data from db and fill labels, checkboxes, textboxes, etc.
        /// </summary>
        void FillControls()
        {

            // Create mode has no stored profile to load, so the fields stay empty.
            if (ProfileId < 0)
            {
                return;
            }

            // While this handler is registered, a lookup failure that the service reports as a
            // SearchError event becomes the general error message.
            using (DomainEvents.SearchError.Register(m_error))
            {
                var p = ProfileService.GetById(ProfileId);
                // An unknown id leaves every field empty without adding any message.
                if (p == null)
                {
                    return;
                }

                // AppId is set from the stored profile on the first request. The edit branch of
                // SaveData reads it again from the stored profile before SaveExistUserProfile.
                AppId = p.Application.Id;
                // The name is encoded because a Label writes its Text as raw HTML, unlike the text
                // boxes below, which encode their own values.
                m_AppNameLb.Text = TextHtmlEncoder.HtmlEncodeForLabel(p.Application.Name);
                m_ProfNameTb.Text = p.Name;
                m_ProfDescTb.Text = p.Description;
                m_ProfDateActiveFrom.SelectedDate = p.ActiveFrom;
                m_ProfDateActiveTo.SelectedDate = p.ActiveTo;
                // The stored type is selected through the same numeric string that BindData gives
                // each option.
                m_ProfTypeCb.SelectedValue = ((int)p.ProfileType).ToString();
            }
        }
    }
}

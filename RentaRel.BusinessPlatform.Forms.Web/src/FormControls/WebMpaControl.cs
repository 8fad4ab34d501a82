/*
 * Hosts a web service proxy control that points at an MPA service proxy class. When its definition
 * asks for initialisation, it also emits client script that wires up the address fields. Six
 * private properties turn the definition's field names for province, district, community,
 * locality, street and zip code into JavaScript object literals. Pre-render joins the non-empty
 * literals into an array that is passed to CreateMpaControl. A page-level item flag limits that
 * script to one registration per page. The definition's settings are also exposed in the control
 * tree record.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebServiceProxy;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinitionAttribute( typeof( MpaLoaderDefinition ) )]
    public class WebMpaControl : WebBaseControl
    {
        private readonly MpaLoaderDefinition _definition;

        private string _provinceName
        {
            get
            {
                if ( string.IsNullOrWhiteSpace( _definition.ProvinceName ) )
                {
                    return string.Empty;
                }

                // For a ProvinceName of "prov" this yields { id: IDs['prov'], mpaName: 'Province'
                // }; a blank name yields an empty string, which pre-render later drops.
                return "{ id: IDs['" + _definition.ProvinceName + "'], mpaName: 'Province' }";
            }
        }

        private string _districtName
        {
            get
            {
                if ( string.IsNullOrWhiteSpace( _definition.DistrictName ) )
                {
                    return string.Empty;
                }

                return "{ id: IDs['" + _definition.DistrictName + "'], mpaName: 'District' }";
            }
        }

        private string _communityName
        {
            get
            {
                if ( string.IsNullOrWhiteSpace( _definition.CommunityName ) )
                {
                    return string.Empty;
                }

                return "{ id: IDs['" + _definition.CommunityName + "'], mpaName: 'Community' }";
            }
        }

        private string _cityName
        {
            get
            {
                if ( string.IsNullOrWhiteSpace( _definition.CityName ) )
                {
                    return string.Empty;
                }

                // The city field is sent to the client under the name 'Locality', not 'City'.
                return "{ id: IDs['" + _definition.CityName + "'], mpaName: 'Locality' }";
            }
        }

        private string _streetName
        {
            get
            {
                if ( string.IsNullOrWhiteSpace( _definition.StreetName ) )
                {
                    return string.Empty;
                }

                return "{ id: IDs['" + _definition.StreetName + "'], mpaName: 'Street' }";
            }
        }

        private string _zipCodeName
        {
            get
            {
                if ( string.IsNullOrWhiteSpace( _definition.ZipCodeName ) )
                {
                    return string.Empty;
                }

                return "{ id: IDs['" + _definition.ZipCodeName + "'], mpaName: 'ZipCode' }";
            }
        }

        /// <summary>
        /// Created once per control instance and added as a child in FillControlCollection;
        /// visibility settings are also applied to it.
        /// </summary>
        private readonly WebServiceProxyControl _mpaControl = new WebServiceProxyControl()
        {
            Classpath = " RentaRel.BusinessPlatform.Web.Services.Mpa.MpaServiceProxy, RentaRel.BusinessPlatform.Web"
        };

        public WebMpaControl( MpaLoaderDefinition a_definition )
            : base( a_definition )
        {
            _definition = a_definition;
        }

        public override string ValidClientId
        {
            get { return ClientID; }
        }

        public override void Page_PreRenderComplete(object sender, System.EventArgs e)
        {
            // The flag is checked here and added only below, so the first initialising control on
            // the page registers the script and any later ones skip it.
            if (_definition.InitializeControlMpa && !this.Page.Items.Contains("MpaStartupRegister"))
            {
                var args = new[]
                    {
                        _provinceName,
                        _districtName,
                        _communityName,
                        _cityName,
                        _streetName,
                        _zipCodeName
                    };

                // Empty entries are dropped so the array has no blank slots; with only province
                // and city set, this gives two literals separated by a comma.
                var mpaValid = string.Join(",",
                    args.Where(s => !string.IsNullOrWhiteSpace(s)).ToArray());

                // bool.ToString gives "True" or "False", and lowering turns them into valid
                // JavaScript literals.
                var requiredZipCodeFirst = _definition.RequiredZipCodeFirst.ToString().ToLower();
                // The CreateMpaControl call is wrapped in a 100 ms setTimeout inside the DOM-ready
                // script.
                var js = "var mpaTm = setTimeout(function() { var inputObject = [" + mpaValid + "]; CreateMpaControl(inputObject, " + requiredZipCodeFirst + "); }, 100);";
                this.Page.Items.Add("MpaStartupRegister", true);
                JsArgumentsHelper.AddDomReady(this.Page, js);
            }

            // OnPreRender is invoked whether or not the script was emitted.
            OnPreRender( e );
        }

        protected override void FillControlCollection()
        {
            Controls.Add( _mpaControl );
        }

        protected override void SetControlVisibility()
        {
            // Visibility is applied to the inner proxy control according to the hiding mode.
            FormControlUtility.SetControlVisibility( ControlHidingMode, this, _mpaControl );
        }

        protected override DataRecord GetCtlTreeRecord( HashSet<string> a_referencedPaths )
        {
            DataRecord l_ctlTreeRecord = base.GetCtlTreeRecord(a_referencedPaths);

                // Each definition setting is exposed by name as a delegate, so the record holds
                // the raw field names and flags rather than the generated script literals.
                FillCtlTree(l_ctlTreeRecord, a_referencedPaths,
                new Dictionary<string, System.Func<object>>
                {
                    { "InitializeControlMpa", () => _definition.InitializeControlMpa },
                    { "RequiredZipCodeFirst", () => _definition.RequiredZipCodeFirst },
                    { "ProvinceName", () => _definition.ProvinceName },
                    { "DistrictName", () => _definition.DistrictName },
                    { "CommunityName", () => _definition.CommunityName },
                    { "CityName", () => _definition.CityName },
                    { "StreetName", () => _definition.StreetName },
                    { "ZipCodeName", () => _definition.ZipCodeName }
                });

                return l_ctlTreeRecord;
        }
    }
}

/*
 * Holds the search screen's persisted criteria and grid position as plain settable properties;
 * ProfileSearch copies its controls into it in SaveState and back out in LoadState.
 */
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;

namespace RentaRel.Identity.Provider.WebControls.Role.Profile
{
    public class ProfileStateItem : IPersistedState
    {
        /// <summary>
        /// Dropdown selections are kept as strings, so the "-1" All value is stored as is; nullable
        /// grid settings let null mean nothing was saved.
        /// </summary>
        public string SelectedAppId { get; set; }
        public int? RecordPerPage { get; set; }
        public string GridSelectedItem { get; set; }
        public int ProfileId { get; set; }
        public int AccountId { get; set; }
        public int RoleId { get; set; }
        public string Name { get; set; }
        public string Desc { get; set; }
        public bool ResultPanelVisible { get; set; }
        public bool Editable { get; set; }
        public string SelectedRoleId { get; set; }
        public string FirstName { get; set; }
        public string PrimaryId { get; set; }
        public string SecondaryId { get; set; }
        public string SelectedProfType { get; set; }
        public string Surname { get; set; }
        public int? CurrentPageList { get; set; }
        public string SortByField {get;set;}
        public bool? IsSortingAscending { get; set; }
        
    }
}

/*
 * Form model for the login page and the login Api, holding credentials, a preferred UI culture and
 * two hidden fields that carry the redirect target through the post.
 */
namespace RentaRel.Framework.Mvc.Features.Account.LogIn.ViewModels
{
    using System.ComponentModel.DataAnnotations;
    using System.Web.Mvc;
    using RentaRel.Framework.Mvc.ViewModels;

    public class LogInViewModel : ViewModel
    {
        private string userName;
        [Display(ResourceType = typeof(Resources.Lang), Name = "Username")]
        public string UserName
        {
            get { return userName; }
            // Trimmed on set, so " user1 " becomes "user1", whitespace becomes "", and null stays
            // null.
            set { userName = value?.Trim(); }
        }

        [DataType(DataType.Password)]
        [Display(ResourceType = typeof(Resources.Lang), Name = "Password")]
        public string Password { get; set; }

        [HiddenInput]
        public string RedirectTo { get; set; }

        /// <summary>
        /// Carries the raw URL with encrypted params; RedirectToApp decrypts it after login.
        /// </summary>
        [HiddenInput]
        public string EncodeParams { get; set; }

        [Display(ResourceType = typeof(Resources.Lang), Name = "Language")]
        public string Culture { get; set; }
    }
}

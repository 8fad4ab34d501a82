/*
 * Form model for changing a password: all three fields are required, rendered as password inputs,
 * and labelled from the Lang resources.
 */
using System.ComponentModel.DataAnnotations;
using RentaRel.Framework.Mvc.Resources;
using RentaRel.Framework.Mvc.ViewModels;

namespace RentaRel.Framework.Mvc.Features.Account.ChangePassword.ViewModels
{
    public class ChangePasswordViewModel : ViewModel
    {
        [Display(ResourceType = typeof (Lang), Name = "CurrentPassword")]
        [DataType(DataType.Password)]
        [Required]
        public string CurrentPassword { get; set; }

        [Display(ResourceType = typeof (Lang), Name = "NewPassword")]
        [DataType(DataType.Password)]
        [Required]
        public string NewPassword { get; set; }

        /// <summary>
        /// Compare fails validation unless this field equals NewPassword, and then shows the
        /// localized mismatch message; the label comes from the ComfirmPassword resource key.
        /// </summary>
        [Display(ResourceType = typeof (Lang), Name = "ComfirmPassword")]
        [DataType(DataType.Password)]
        [Required]
        [Compare("NewPassword",
            ErrorMessageResourceType = typeof (Lang),
            ErrorMessageResourceName = "TheEnteredPasswordConfirmationDoesNotMatch")]
        public string ConfirmPassword { get; set; }
    }
}

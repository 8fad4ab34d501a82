using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;

namespace RentaRel.BusinessPlatform.Forms.Web.Contracts {
    /// <summary>
    /// Decides whether the current user may open a form in a given display mode.
    /// </summary>
    public interface IFormRights {
        /// <summary>
        ///   Checks whether the current user has rights to access the specified forms in the specified way
        /// </summary>
        /// <param name="a_formDefinition">definition of the form to check access for</param>
        /// <param name="a_mode">mode of accessing the form (display/edit)</param>
        /// <param name="a_mainControl">main control of the form</param>
        /// <returns>true if the current user has rights (defined by the mode) to the specified form, otherwise false</returns>
        bool HasRights(IMainForm a_formDefinition, DisplayMode a_mode, WebBaseControl a_mainControl);

        /// <summary>
        /// Returns the rights held by the current user as plain strings.
        /// </summary>
        string[] CurrentUserRights();
    }
}

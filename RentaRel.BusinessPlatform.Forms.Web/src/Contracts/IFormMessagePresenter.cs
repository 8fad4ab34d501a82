using System;

namespace RentaRel.BusinessPlatform.Forms.Web.Contracts {
    /// <summary>
    /// Shows info and error messages on a form, either for the whole form or under one control
    /// identified by its client ID, not its server ID.
    /// </summary>
    public interface IFormMessagePresenter {
        /// <summary>
        ///   Displays the specified message as an informational message
        /// </summary>
        /// <param name = "a_infoMessage">
        ///   Message to display
        /// </param>
        void ShowInfo(String a_infoMessage);

        /// <summary>
        ///   Displays the specified message as an informational message under the specified control
        /// </summary>
        /// <param name = "a_infoMessage">
        ///   Message to display
        /// </param>
        /// <param name = "a_controlClientId">
        ///   ClientID of the control to display the message under
        /// </param>
        void ShowInfo(String a_infoMessage, String a_controlClientId);

        /// <summary>
        ///   Displays the specified message as an erroneous message
        /// </summary>
        /// <param name = "a_errorMessage">
        ///   Message to display
        /// </param>
        void ShowError(String a_errorMessage);

        /// <summary>
        ///   Displays the specified message as an erroneous message under the specified control
        /// </summary>
        /// <param name = "a_errorMessage">
        ///   Message to display
        /// </param>
        /// <param name = "a_controlClientId">
        ///   Client ID of the control to display the message under
        /// </param>
        void ShowError(String a_errorMessage, String a_controlClientId);
    }
}

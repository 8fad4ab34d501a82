/*
 * Event argument types for the save cycle of form data, all carrying the FormActionData being
 * saved. DataSavingEventArgs lets a handler cancel the save. DataSavingErrorEventArgs derives from
 * it, adds the exception and a Rethrow flag, and so inherits CancelSaving. DataValidatedEventArgs
 * carries the validation errors and info list.
 */
using System;
using RentaRel.BusinessPlatform.Forms.ActionData;
using RentaRel.BusinessPlatform.Forms.Web.Validation;

namespace RentaRel.BusinessPlatform.Forms.Web.EventArguments
{
    public class BaseDataSavingEventArgs : EventArgs
    {
        public FormActionData Data { get; set; }
    }

    public class DataSavedEventArgs : BaseDataSavingEventArgs
    { }

    public class DataSavingCanceledEventArgs : BaseDataSavingEventArgs
    { }

    public class DataSavingErrorEventArgs : DataSavingEventArgs
    {
        public DataSavingErrorEventArgs()
        { }

        public DataSavingErrorEventArgs(Exception a_savingException)
        {
            // Rethrow keeps its default of true unless a handler clears it.
            SavingException = a_savingException;
        }

        /// <summary>
        /// Exception that was thrown during data saving
        /// </summary>
        public Exception SavingException { get; set; }

        /// <summary>
        /// Indicates should exception be re-thrown or not
        /// </summary>
        public bool Rethrow { get; set; } = true;
    }

    public class DataSavingEventArgs : BaseDataSavingEventArgs
    {
        /// <summary>
        /// Cancelling is one-way: no public member sets SaveAllowed back to true.
        /// </summary>
        public void CancelSaving()
        {
            SaveAllowed = false;
        }

        internal bool SaveAllowed { get; private set; } = true;
    }

    public class DataValidatedEventArgs : BaseDataSavingEventArgs
    {
        public RentaRel.BusinessPlatform.Forms.Validation.RequiedValidationType ValidationType { get; set; }

        public ControlErrorList ErrorList { get; set; }

        public System.Collections.Generic.List<ControlInfo> InfoList { get; set; }
    }
}

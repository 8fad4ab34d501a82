/*
 * Holds the inputs of one control validation as read-only properties: an error list, a validation
 * type, a list of GUIDs and a flag for the initial structure.
 */
using RentaRel.BusinessPlatform.Forms.Web.Validation;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    using System;
    using System.Collections.Generic;
    using RentaRel.BusinessPlatform.Forms.Validation;

    public class ControlValidationCtx
    {
        /// <summary>
        /// Arguments are stored as given with no null checks; both lists are kept by reference, so
        /// the caller and this object share them.
        /// </summary>
        public ControlValidationCtx(ControlErrorList a_lValidationErrors, RequiedValidationType a_rvtValidation,  List<Guid> a_lstRequiredValidations, bool a_useInitialStructure)
        {
            LValidationErrors = a_lValidationErrors;
            RvtValidation = a_rvtValidation;
            LstRequiredValidations = a_lstRequiredValidations;
            UseInitialStructure = a_useInitialStructure;
        }

        public ControlErrorList LValidationErrors { get; }

        public RequiedValidationType RvtValidation { get; }

        public List<Guid> LstRequiredValidations { get; }
        
        public bool UseInitialStructure { get; }
    }
}

/*
 * Carries the outcome of one credential check as a single flag.
 */
using System;

namespace Account.ServiceLayer.Utils.CredentialsValidation
{
    public class ValidationResult
    {
        public Boolean IsValid { get; set; }
    }
}

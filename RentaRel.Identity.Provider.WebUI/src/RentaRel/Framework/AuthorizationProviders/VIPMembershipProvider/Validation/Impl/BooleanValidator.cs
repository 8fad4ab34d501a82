/*
 * Accepts a value only when it is a string that Boolean.TryParse can read, such as "true" or
 * "False". Anything else fails and leaves a fixed message in ErrorMessage.
 */
namespace RentaRel.Framework.AuthorizationProviders.VIPMembershipProvider.Validation.Impl
{
    using System;

    /// <summary>
    /// Implementation of <see cref="IValidator"/> for <see cref="Boolean"/> values.
    /// </summary>
    internal class BooleanValidator : IValidator
    {
        #region Implementation of IValidator

        private const string CONVERSION_ERROR = "Boolean type conversion error. Inappropriate string format. Possible values: \"true\", \"false\"";

        /// <summary>
        /// Returns error message for validation, returns <see langword="null"/> if no validation has failed yet.
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Determines whether specified value is <see cref="Boolean"/> type (<see langword="true"/> or <see langword="false"/>).
        /// </summary>
        /// <param name="value">Value to validate</param>
        /// <returns><see langword="true"/> if specified value is valid <see cref="Boolean"/> type, <see langword="false"/> otherwise.</returns>
        public bool Validate(object value)
        {
            bool boolean;

            // value as string yields null for non-string input, and TryParse returns false for
            // null, so an int 1 is rejected rather than converted. TryParse ignores case and
            // surrounding whitespace, so " TRUE " passes.
            if (!Boolean.TryParse(value as string, out boolean))
            {
                // ErrorMessage is set only here and never cleared, so it keeps the text of the
                // last failure across later successful calls.
                ErrorMessage = CONVERSION_ERROR;
                return false;
            }

            return true;
        }

        #endregion
    }
}

/*
 * Keeps one validator per ValidationType and hands it out by type. The validators for usernames,
 * passwords and common passwords are created once in the static constructor, and every factory
 * instance and caller shares these three objects.
 */
using System.Collections.Generic;
using Account.ServiceLayer.Utils.CredentialsValidation.Abstract;
using Account.ServiceLayer.Utils.CredentialsValidation.Impl;
using RentaRel.Identity.Provider.ServiceLayer.Account.Utils.CredentialsValidation.Impl;

namespace Account.ServiceLayer.Utils.CredentialsValidation
{
    public class CredentialsValidationFactory
    {
        private static readonly IDictionary<ValidationType, IRegexValidator> MValidatorsMap;

        static CredentialsValidationFactory()
        {
            MValidatorsMap = new Dictionary<ValidationType, IRegexValidator>();
            MValidatorsMap.Add(ValidationType.Username, new UsernameRegexValidator());
            MValidatorsMap.Add(ValidationType.Password, new PasswordRegexValidator() );
            MValidatorsMap.Add(ValidationType.CommonPassword, new CommonPasswordValidator());
        }

        public IRegexValidator GetInstance(ValidationType a_type) 
        {
            // The dictionary indexer throws KeyNotFoundException for any type not added in the
            // static constructor.
            return MValidatorsMap[a_type];
        }
    }

}

/*
 * Fixed set of markers for reporting the outcomes of domain operations, each a separate
 * DomainEvent created with no arguments when the class is first used. Because the fields are
 * static and read-only, every read of one field yields the same instance and different fields
 * yield different instances, so which outcome is meant is told apart only by which object is
 * passed. Success and error markers are mixed in one list, so position gives no grouping.
 */
namespace Vip.DomainModel.Events
{
    using DomainModelEvents;

    static public class DomainEvents
    {
        /// <summary>
        /// Generic success marker; the more specific successes such as RemoveAccountSuccess and
        /// DeactivationSuccess appear further down, next to their errors.
        /// </summary>
        public static readonly DomainEvent ActionSuccess = new DomainEvent();
        public static readonly DomainEvent ActivationError = new DomainEvent();
        public static readonly DomainEvent DeactivationError = new DomainEvent();
        public static readonly DomainEvent PublishingError = new DomainEvent();
        public static readonly DomainEvent Error = new DomainEvent();
        public static readonly DomainEvent RenameErrorEmptyName = new DomainEvent();
        public static readonly DomainEvent RenameErrorNameExist = new DomainEvent();
        public static readonly DomainEvent RemoveError = new DomainEvent();
        public static readonly DomainEvent SearchError = new DomainEvent();
        public static readonly DomainEvent CannotDeletePublishedApplication = new DomainEvent();
        public static readonly DomainEvent NoDataError = new DomainEvent();
        public static readonly DomainEvent RemoveAccountError = new DomainEvent();
        public static readonly DomainEvent RemoveAccountSuccess = new DomainEvent();
        public static readonly DomainEvent DeactivationSuccess = new DomainEvent();
        /// <summary>
        /// Password and authentication markers cover the outcome of a change, a missing or failed
        /// authentication, and password validity checks.
        /// </summary>
        public static readonly DomainEvent ChangingPasswordSucces = new DomainEvent();
        public static readonly DomainEvent ChangingPasswordError = new DomainEvent();
        public static readonly DomainEvent AuthenticationNotFound = new DomainEvent();
        public static readonly DomainEvent AuthenticationFailed = new DomainEvent();
        public static readonly DomainEvent AccountAlreadyHasThisTypeAuthentication = new DomainEvent();
        /// <summary>
        /// The duplicate markers say which unique value clashed: account name, primary id,
        /// secondary id or system name.
        /// </summary>
        public static readonly DomainEvent AccountNameDuplicate = new DomainEvent();
        public static readonly DomainEvent PrimaryIdDuplicate = new DomainEvent();
        public static readonly DomainEvent SecondaryIdDuplicate = new DomainEvent();
        public static readonly DomainEvent SystemNameDuplicate = new DomainEvent();
        public static readonly DomainEvent AccountNotFound = new DomainEvent();
        public static readonly DomainEvent AccountIsNotActive = new DomainEvent();
        public static readonly DomainEvent PasswordIsNotValid = new DomainEvent();
        public static readonly DomainEvent PasswordIsTooCommon = new DomainEvent();
        public static readonly DomainEvent DateIsNotValid = new DomainEvent();
        public static readonly DomainEvent PasswordDuplicate = new DomainEvent();
        public static readonly DomainEvent RenameErrorEmptySymbol = new DomainEvent();
        public static readonly DomainEvent AddRoleError = new DomainEvent();
        public static readonly DomainEvent CantDeleteCauseIsRelated = new DomainEvent();
        /// <summary>
        /// The date markers only name the rules; no comparison against dates or the year in their
        /// names is made in this class.
        /// </summary>
        public static readonly DomainEvent DateFromLessThan1900 = new DomainEvent();
        public static readonly DomainEvent DateToLessThan1900 = new DomainEvent();
        public static readonly DomainEvent DateToLessThanDateFrom = new DomainEvent();
        public static readonly DomainEvent DateFromHasToBeFilled = new DomainEvent();
        public static readonly DomainEvent DeletePublishError = new DomainEvent();
        public static readonly DomainEvent UpdateErrorIdentExist = new DomainEvent();
        public static readonly DomainEvent UpdateErrorEmptyCity = new DomainEvent();
        public static readonly DomainEvent UpdateErrorTypeNotSelected = new DomainEvent();
        public static readonly DomainEvent UpdateErrorEmptyIdent = new DomainEvent();
        public static readonly DomainEvent HideSuccess = new DomainEvent();
        public static readonly DomainEvent AddRelationSuccess = new DomainEvent();
        public static readonly DomainEvent DeleteRelationError = new DomainEvent();
        public static readonly DomainEvent SetUnitProfileError = new DomainEvent();
    }
}

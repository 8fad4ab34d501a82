using Hierarchy.DomainModel;
using DomainModelEvents;

namespace Hierarchy.DomainModel
{
    /// <summary>
    /// Class will used for resource name
    /// </summary>
    public static class DomainEvents
    {
        // Internal events

        // the action  was successful
        public static readonly DomainEvent ActionSuccess = new DomainEvent();
        // error in special controlers private controllers for using on domainlevel don't put it on interfaces
        public static readonly DomainEvent Error = new DomainEvent();
        // remove person error
        public static readonly DomainEvent RemoveError = new DomainEvent();
        // error in search
        public static readonly DomainEvent SearchError = new DomainEvent();
        // You cann't delete Publish unit
        public static readonly DomainEvent DeletePublishError = new DomainEvent();
        // You cann't delete merged unit
        public static readonly DomainEvent DeleteMergedError = new DomainEvent();
        //empty name of person 
        public static readonly DomainEvent RenameErrorEmptyName = new DomainEvent();
        // Error Exist Name of person
        public static readonly DomainEvent UpdateErrorIdentExist = new DomainEvent();
        // Error Exist Name
        public static readonly DomainEvent RenameErrorNameExist = new DomainEvent();
        // Error IN City null
        public static readonly DomainEvent UpdateErrorEmptyCity = new DomainEvent();
        // Error in type not selected
        public static readonly DomainEvent UpdateErrorTypeNotSelected = new DomainEvent();
        // Error in empty indentifier
        public static readonly DomainEvent UpdateErrorEmptyIdent = new DomainEvent();
        // wrong Zip code
        public static readonly DomainEvent UpdateErrorWrongZipCode = new DomainEvent();
        //Deactivated relation
        public static readonly DomainEvent HideSuccess = new DomainEvent();
        // Create relation success
        public static readonly DomainEvent AddRelationSuccess = new DomainEvent();
        // error in delete relation between unit anf organizationHierarchy
        public static readonly DomainEvent DeleteRelationError = new DomainEvent();
        //At lest one data should be filled in update serch data
        public static readonly DomainEvent NoDataError = new DomainEvent();
        //Descritpion is longer then accepted
        public static readonly DomainEvent UpdateErrorDescriptionMax = new DomainEvent();
        // Error during parsing information during import
        public static readonly DomainEvent ErrorDuringSelectingData = new DomainEvent();
        // error during parsing from xml to string or the otherway
        public static readonly DomainEvent ErrorDuringParsingData = new DomainEvent();

        /// <summary>
        /// Raised when a relation is made to a master unit that is not published.
        /// </summary>
        public static readonly DomainEvent MasterUnitIsNotPublished = new DomainEvent();

        /// <summary>
        /// Same check for the slave unit.
        /// </summary>
        public static readonly DomainEvent SlaveUnitIsNotPublished = new DomainEvent();
    }
}

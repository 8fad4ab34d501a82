namespace History.DomainModel
{
    /// <summary>
    /// Kind of change recorded in history.
    /// </summary>
    public enum Operation
    {
        /// <summary>
        /// Undefined is -1 because default(Operation) is 0, which is Add; an uninitialised field
        /// therefore reads as Add, not Undefined.
        /// </summary>
        Undefined = -1,
        Add = 0,
        Changed = 1,
        Deleted = 2,
        /// <summary>
        /// Asks the other side of a feed to send the object.
        /// </summary>
        Synchronize = 3,

        // The names the services and listeners use for the same three changes.
        Insert = Add,
        Create = Add,
        Created = Add,
        Added = Add,
        Update = Changed,
        Modify = Changed,
        Modified = Changed,
        Edit = Changed,
        Delete = Deleted,
        Remove = Deleted
    }
}

using System;
using UserIntegration.DomainModel;


namespace UserIntegration.ServiceLayer
{
    /// <summary>
    /// Administrator event data transfer object
    /// </summary>
    public class EventDT
    {
        /// <summary>
        /// Event ID
        /// </summary>
        public int Id
        {
            get;
            protected set;
        }

        /// <summary>
        /// Event GUID
        /// </summary>
        public Guid Identifier
        {
            get;
            protected set;
        }

        /// <summary>
        /// Creation time
        /// </summary>
        public DateTime Date
        {
            get;
            protected set;
        }

        /// <summary>
        /// Client web browser information
        /// </summary>
        public string ClientInfo
        {
            get;
            protected set;
        }

        /// <summary>
        /// Exception details
        /// </summary>
        public string Exception
        {
            get;
            protected set;
        }

        /// <summary>
        /// Account name
        /// </summary>
        public string AccountName
        {
            get;
            protected set;
        }

        /// <summary>
        /// Source of exception solution
        /// </summary>
        public string Source
        {
            get;
            protected set;
        }

        /// <summary>
        /// e must not be null; all fields are copied once at construction.
        /// </summary>
        public EventDT(Event e)
        {
            this.Id = e.Id;
            this.Identifier = e.Identifier;
            this.Date = e.Date;
            this.AccountName = e.AccountName;
            this.ClientInfo = e.ClientInfo;
            this.Exception = e.Exception;
            this.Source = e.Source;
        }
    }
}

/*
 * A record of one event: identifier, date, client info, exception text, account name and source.
 * The constructor is protected and no setter is public, so outside code can read an Event but
 * cannot create or fill one directly.
 */
using System;


namespace UserIntegration.DomainModel
{
    public class Event
    {
        #region Properties

        public virtual int Id { get; protected set; }

        public virtual Guid Identifier { get; protected set; }

        public virtual DateTime Date { get; protected set; }


        public virtual string ClientInfo { get; protected set; }

        public virtual string Exception { get; protected set; }

        public virtual string AccountName { get; protected set; }

        public virtual string Source { get; protected set; }
        #endregion

        protected Event() { }
    }
}

/*
 * Most recent successful and failed login times, both nullable and replaced together by
 * UpdateLastLoggingData, so passing null for one clears it.
 */
using System;

namespace Vip.DomainModel.Account
{
    public class LastLogging
    {
        public virtual DateTime? LastSuccessLoggingDate { get; protected set; }
        public virtual DateTime? LastFailureLoggingDate { get; protected set; }

        public virtual void UpdateLastLoggingData(DateTime? lastSuccessLoggingDate, DateTime? lastFailureLoggingDate)
        {
            LastSuccessLoggingDate = lastSuccessLoggingDate;
            LastFailureLoggingDate = lastFailureLoggingDate;
        }

        public LastLogging()
        { }
    }
}

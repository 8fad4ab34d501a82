/*
 * Handles exceptions escaping WCF operations. HandleError logs them, and ProvideFault turns any
 * exception that is not already a FaultException into a fault message carrying an instance of the
 * configured IFault type.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using ServiceExceptionHandler.Fault;
using RentaRel.Framework.Log;

namespace ServiceExceptionHandler
{
    public class ErrorHandler : IErrorHandler
    {
        #region Constants
        private const string OPERATION_EXECUTION_FAIL_REASON = "Internal exception";
        #endregion

        /// <summary>
        /// Expected to implement IFault and to have a public parameterless constructor.
        /// ErrorServiceBehavior passes its FaultType here.
        /// </summary>
        private readonly Type faultType;

        public ErrorHandler(Type faultType)
        {
            this.faultType = faultType;
        }

        /// <summary>
        /// If the logger throws, the logger's own exception, not the original error, is written to
        /// the event log. Any failure there is swallowed, so HandleError never throws. Returning
        /// false leaves WCF's default session and instance handling in place.
        /// </summary>
        public bool HandleError(Exception error)
        {
            try
            {
                this.StoreExceptionByLogger(error);
            }
            catch (Exception e)
            {
                try
                {
                    this.StoreExceptionInEventLog(e);
                }
                catch
                {
                }
            }

            return false;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            //Fault wasn't declared!
            if (!(error is FaultException))
            {
                // If faultType does not implement IFault, the cast yields null and the fault
                // message stays unchanged. FaultExceptions also pass through untouched.
                var faultObject = Activator.CreateInstance(this.faultType) as IFault;
                if (faultObject != null)
                {
                    faultObject.Message = error.Message;
                    // ExceptionMessage carries the fixed reason text; the stack trace stays in the server log.
                    faultObject.ExceptionMessage = OPERATION_EXECUTION_FAIL_REASON;

                    var msgFault = new FaultException<IFault>(faultObject, OPERATION_EXECUTION_FAIL_REASON).CreateMessageFault();
                    fault = Message.CreateMessage(version, msgFault, faultObject.Message);
                }
            }
        }

        private void StoreExceptionByLogger(Exception e)
        {
            Logger.LogError("WCF", e.Message, e);
        }

        private void StoreExceptionInEventLog(Exception e)
        {
            // Create an instance of EventLog
            var l_eventLog = new EventLog();

            // Set the Source of Event Log
            l_eventLog.Source = "ServiceExceptionHandler error";

            // Write to event log
            l_eventLog.WriteEntry(e.Message + " Trace: " + e.StackTrace, EventLogEntryType.Error);
        }
    }
}

/*
 * Default fault type for ErrorServiceBehavior: a plain IFault whose use skips the fault contract
 * checks.
 */
namespace ServiceExceptionHandler.Fault.Impl
{
    public class NoFault : IFault
    {
        public string Message
        {
            get;
            set;
        }
        public string ExceptionMessage
        {
            get;
            set;
        }
    }
}

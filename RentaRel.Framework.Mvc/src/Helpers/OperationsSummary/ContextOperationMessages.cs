/*
 * Keeps one OperationResult in the ASP.NET session under a fixed key, so messages added in one
 * request can be shown in a later one. Every member goes through CurrentOperationResult, which
 * creates and stores a fresh success result whenever the session holds none. GetCurrentAndClear
 * returns the collected result and puts a new empty one in its place.
 */
using System.Linq;
using System.Web;
using RentaRel.Framework.Mvc.Common.OperationResults;
namespace RentaRel.Framework.Mvc.Helpers.OperationsSummary
{
    public static class ContextOperationMessages
    {
        private const string SessionKey = "__OperationSummaryContext";

        /// <summary>
        /// Needs HttpContext.Current with session state available. A value under the key that is
        /// not an OperationResult is replaced by a new success result.
        /// </summary>
        private static OperationResult CurrentOperationResult => HttpContext.Current.Session[SessionKey] as OperationResult ?? ResetOperationResult();

        public static bool HasMessages => CurrentOperationResult.Messages.Any();
        public static bool HasSuccessMessages => CurrentOperationResult.SuccessMessages.Any();
        public static bool HasWarnMessages => CurrentOperationResult.WarningMessages.Any();
        public static bool HasShieldMessages => CurrentOperationResult.ShieldMessages.Any();
        public static bool HasErrorMessages => CurrentOperationResult.ErrorMessages.Any();

        public static void AddInfo(string message) => CurrentOperationResult.Success(message);
        public static void AddWarning(string message) => CurrentOperationResult.Warning(message);
        public static void AddShield(string message) => CurrentOperationResult.Shield(message);
        public static void AddError(string message) => CurrentOperationResult.Error(message);
        public static void AddFrom(OperationSummary summary) => CurrentOperationResult.AddMessagesAndStatusFrom(summary);

        private static OperationResult ResetOperationResult()
        {
            var operationResult = OperationResult.GetSuccess();
            HttpContext.Current.Session[SessionKey] = operationResult;
            return operationResult;
        }

        public static OperationSummary GetCurrentAndClear()
        {
            // The result is read before the reset, so the returned object is no longer in the
            // session and later Add calls do not change it.
            var result = CurrentOperationResult;
            ResetOperationResult();
            return result;
        }
    }
}

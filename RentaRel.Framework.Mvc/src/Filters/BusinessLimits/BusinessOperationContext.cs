using System;

namespace RentaRel.Framework.Mvc.Filters.BusinessLimits
{
    /// <summary>
    /// One user's attempts at one operation; two contexts with the same user and operation are the
    /// same entry in a store.
    /// </summary>
    public sealed class BusinessOperationContext : IEquatable<BusinessOperationContext>
    {
        public BusinessOperationContext(string a_userId, string a_operationName)
        {
            UserId = a_userId ?? string.Empty;
            OperationName = a_operationName ?? throw new ArgumentNullException(nameof(a_operationName));
        }

        public string UserId { get; }

        /// <summary>
        /// The operation, e.g. "Orders.Create" for an MVC action or the SOAP action of a WCF call.
        /// </summary>
        public string OperationName { get; }

        public bool Equals(BusinessOperationContext a_other)
        {
            return a_other != null
                   && string.Equals(UserId, a_other.UserId, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(OperationName, a_other.OperationName, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object a_obj) => Equals(a_obj as BusinessOperationContext);

        public override int GetHashCode() =>
            StringComparer.OrdinalIgnoreCase.GetHashCode(UserId) * 397 ^ StringComparer.OrdinalIgnoreCase.GetHashCode(OperationName);

        public override string ToString() => $"{UserId}: {OperationName}";
    }
}

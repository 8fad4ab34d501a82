/*
 * Exposes dynamic handlers; the Handlers property is marked obsolete, and its message points to
 * the HandlerControAssignments property.
 */
using System;
using RentaRel.BusinessPlatform.Common.DynamicValues;

namespace RentaRel.BusinessPlatform.Common.Web.Interfaces
{
    public interface IEvents
    {
        [Obsolete("Proszę używać właściwości HandlerControAssignments.")]
        DynamicHandler[] Handlers { get; }
    }
}

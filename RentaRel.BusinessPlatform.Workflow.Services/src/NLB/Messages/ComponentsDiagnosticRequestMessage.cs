/*
 * Declares a serializable internal message type that adds no fields to the base Message.
 */
using System;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages
{
    [Serializable]
    internal class ComponentsDiagnosticRequestMessage : Message
    {
    }
}

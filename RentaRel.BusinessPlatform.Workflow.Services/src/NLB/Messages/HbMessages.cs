/*
 * Declares two serializable message types without fields, a request and a response, both marked as
 * configuration messages through IConfigurationMessage.
 */
using System;
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication.Messages;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages
{
    [Serializable]
    internal sealed class HbResponseMessage : Message, IConfigurationMessage
    {
    }

    [Serializable]
    internal sealed class HbRequestMessage : Message, IConfigurationMessage
    {
    }
}

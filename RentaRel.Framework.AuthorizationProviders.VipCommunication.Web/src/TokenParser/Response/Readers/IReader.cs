/*
 * Shared contract for readers that fill an Id and a Name from pipe-separated "key|value" strings
 * passed to Init.
 */
using System.Collections.Generic;

namespace RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.TokenParser.Response.Readers
{
    public interface IReader
    {
        void Init(IEnumerable<string> a_accValues);
        int Id { get; }
        string Name { get; }
    }
}

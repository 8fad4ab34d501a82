/*
 * Gives each HTTP request one shared MessageCodeContainer. It is created lazily in
 * HttpContext.Items on first use, so later calls in the same request return that same instance and
 * the next request starts fresh.
 */
using System.Web;
using RentaRel.Framework.UserMessages.MessageContainer;

namespace RentaRel.Framework.AuthorizationProviders.Impl.Web
{
    public class MessageCodeContainerLoaderWeb : IMessageCodeContainerLoader
    {
        private const string MESSAGE_CODE_CONTAINER = "MESSAGE_CODE_CONTAINER";

        public MessageCodeContainer RetrieveMessageCodeContainer()
        {
            if (HttpContext.Current.Items[MESSAGE_CODE_CONTAINER] == null)
                HttpContext.Current.Items.Add(MESSAGE_CODE_CONTAINER, new MessageCodeContainer());

            return HttpContext.Current.Items[MESSAGE_CODE_CONTAINER] as MessageCodeContainer;
        }
    }
}

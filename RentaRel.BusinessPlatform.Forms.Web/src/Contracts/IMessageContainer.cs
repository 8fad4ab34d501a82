using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Forms.Web.Contracts {
    /// <summary>
    /// Keeps the messages already shown to the user, so each is shown once.
    /// </summary>
    public interface IMessageContainer {
        List<string> Messages { get; }
    }
}

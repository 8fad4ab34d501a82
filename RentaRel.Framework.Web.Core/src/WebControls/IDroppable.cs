namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Drop options; OnDrop runs on the server and OnDropClient on the client.
    /// </summary>
    public interface IDroppable : IDroppableMethod
    {
        bool Droppable { get; set; }

        /// <summary>
        /// Metoda po stronie servera, która jest wywo³ywana w przypadku klikniêcia na przeci¹gniêty element 
        /// </summary>        
        ClientBehaviorOnDropHandler OnDrop { get; set; }

        /// <summary>
        /// Metoda po stronie klienta, która jest wywo³ywana w przypadku klikniêcia na przeci¹gniêty element 
        /// </summary>
        string OnDropClient { get; set; }

        /// <summary>
        /// Czy przeci¹gniêty element ma zostaæ wyœwietlony
        /// </summary>
        bool Replication { get; set; }
    }
}

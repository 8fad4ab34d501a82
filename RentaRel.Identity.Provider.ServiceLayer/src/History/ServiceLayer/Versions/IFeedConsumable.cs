using System.Collections.Generic;
using System.ServiceModel.Syndication;

namespace History.ServiceLayer.Versions
{
    /// <summary>
    /// Consumes feed items from other systems.
    /// </summary>
    public interface IFeedConsumable
    {

        /// <summary>
        /// Rozhodne, zda tato instance dokaze konzumovat dany syndikacni prvek.
        /// </summary>
        /// <param name="a_syndicationItem"> Syndikacni prvek, ktery má konzument konzumovat.</param>
        bool CanConsume(SyndicationItem a_syndicationItem);
        /// <summary>
        /// Konzumuje syndikacni prvek a vraci dalsi syndikacni prvky, ktere je potreba konzumovat.
        /// </summary>
        /// <param name="a_syndicationItem"> Syndikacni prvek, ktery má konzument konzumovat.</param>
        /// <returns> Seznam dalsich syndikacnich prvku, ktere je potreba konzumovat.</returns>
        IEnumerable<SyndicationItem> Consume(SyndicationItem a_syndicationItem);

        /// <summary>
        /// Inicializace prostredi pro konzumaci novych syndikacnich prvku.
        /// </summary>
        void Initialize();
    }
}

using System;
using System.Collections.Generic;
using System.ServiceModel.Syndication;

namespace History.ServiceLayer.Versions
{
    /// <summary>
    /// Produces feed items to publish.
    /// </summary>
    public interface IFeedItemProvider
    {
        /// <summary>
        /// Vraci syndikacni prvky, ktere je potreba vydat v rozmezi zacatku zadaného kanalu a daného casu.
        /// </summary>
        /// <param name="a_feed">Kanal pro který má získat syndikacní prvky.</param>
        /// <returns>Seznam syndikacních prvku</returns>
        IEnumerable<SyndicationItem> GetItems(DateTime a_feed);

        /// <summary>
        /// Inicializace prostředí pro získání dalsích syndikacních prvků.
        /// </summary>
        void Initialize();
    }
}

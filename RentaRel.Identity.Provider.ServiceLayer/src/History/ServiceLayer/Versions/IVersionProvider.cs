using System;
using System.Collections.Generic;
using System.ServiceModel.Syndication;
using History.DomainModel;

namespace History.ServiceLayer.Versions
{
    /// <summary>
    /// Each versioned service implements this so that its changes can be published as syndication
    /// items.
    /// </summary>
    public interface IVersionProvider
    {
        /// <summary>
        /// Vraci neprecteny modifikovane objekty od daneho casu.
        /// </summary>
        /// <param name="a_dateTime">Cas od kterého má provider začít načítat neprečtené položky.</param>
        IEnumerable<SyndicationItem> GetModifiedObjects(DateTime a_dateTime);
        /// <summary>
        /// Turns received XML content and its operation into further feed items, which may be
        /// empty.
        /// </summary>
        IEnumerable<SyndicationItem> ProcessVersion(XmlSyndicationContent a_content, Operation a_operation);
        /// <summary>
        /// Vraci nově vytvořené syndikacní prvky, ktere reprezentují zadaný objekt a operaci.
        /// </summary>
        /// <param name="a_operation">Operace, ktera byla v systemu provedena.</param>
        /// <param name="a_type">Typ změněného objektu.</param>
        /// <param name="a_modifiedVersion">Modifikovany objekt v podobě verze</param>
        /// <returns>Vraci nově vytvořeny objekt syndikacního prvku, ktery odpovida modifikovanemu objektu.</returns>
        SyndicationItem GetSyndicationItem(Operation a_operation, Type a_type, object a_modifiedVersion);
    }
}

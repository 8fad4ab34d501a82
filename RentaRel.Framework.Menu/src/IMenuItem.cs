using System.Collections.ObjectModel;

namespace RentaRel.Framework.Menu
{
    public interface IMenuItem
    {
        /// <summary>
        /// Unikalny identyfiaktor elementu menu
        /// </summary>
        object Id { get; set; }

        /// <summary>
        /// Rodzic elementu menu
        /// </summary>
        IMenuItem Parent { get; set; }

        /// <summary>
        /// Kolekcja podelementów
        /// </summary>
        Collection<IMenuItem> Items { get; }

        /// <summary>
        /// Tekst menu
        /// </summary>
        /// <value>Tekst menu</value>        
        string Text { get; set; }

        /// <summary>
        /// Tooltip menu
        /// </summary>
        /// <value>Tooltip menu</value>        
        string Tooltip { get; set; }

        /// <summary>
        /// Unlike the other members of this interface, Width has no meaning described here.
        /// </summary>
        int Width { get; set; }

        /// <summary>
        /// Lista uprawnień do odczytu
        /// </summary>
        /// <value>Lista uprawnień do odczytu</value>        
        Collection<string> Rights { get; }

        /// <summary>
        /// Obraz po lewej stronie napisu
        /// </summary>
        /// <value>Path for left image</value>        
        string LeftImage { get; set; }

        /// <summary>
        /// Obraz po prawej stronie napisu
        /// </summary>
        /// <value>Path for right image</value>        
        string RightImage { get; set; }
    }
}

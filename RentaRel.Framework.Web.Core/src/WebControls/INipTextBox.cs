using System;

namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Kontrolka przeznaczona do wprowadzania numeru NIP.
    /// </summary>
    public interface INipTextBox : IMaskedTextBox
    {
        /// <summary>
        /// Numer NIP.
        /// </summary>
        string Nip { get; set; }

        /// <summary>
        /// Typ NIPu firma/indywidualny
        /// </summary>
        NipType Type { get; set; }

        /// <summary>
        /// Spradza czy NIP jest poprawny
        /// </summary>
        /// <returns>Czy kontrolka ma poprawny NIP</returns>
        bool IsValid();
    }
}

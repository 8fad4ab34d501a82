/*
 * Holds one period choice, made of an id, a label and a date range, with value equality over all
 * four fields.
 */
using System;

namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Element wartości listy okresów
    /// </summary>
    [Serializable]
    public class FromToOptionsItem
    {
        public int Id { get; set; }

        /// <summary>
        /// Wartość tekstowa okresu
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Data początkowa okresu
        /// </summary>
        public DateTime DateFrom { get; set; }

        /// <summary>
        /// Data końcowa okresu
        /// </summary>
        public DateTime DateTo { get; set; }

        public FromToOptionsItem(int m_nId, string m_strText, DateTime m_dtDateFrom, DateTime m_dtDateTo)
        {
            Id = m_nId;
            Text = m_strText;
            DateFrom = m_dtDateFrom;
            DateTo = m_dtDateTo;
        }

        public override int GetHashCode()
        {
            // Weights the four hashes by 1, 3, 5 and 7 so that swapped fields hash differently.
            // Overflow wraps in the default unchecked context, and a null Text throws here.
            return (Id.GetHashCode() + Text.GetHashCode() * 3 + DateFrom.GetHashCode() * 5 + DateTo.GetHashCode() * 7);
        }

        /// <summary>
        /// Equal only to another FromToOptionsItem with the same Id, Text, DateFrom and DateTo, the
        /// same fields that GetHashCode mixes.
        /// </summary>
        public override bool Equals(object obj)
        {
            FromToOptionsItem m_arrObject = obj as FromToOptionsItem;

            if (m_arrObject == null)
                return false;
            else
                return Id == m_arrObject.Id && Text == m_arrObject.Text && DateFrom == m_arrObject.DateFrom && DateTo == m_arrObject.DateTo;
        }
    }
}

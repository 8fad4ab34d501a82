/*
 * Display model that copies one property change's field type, name, and old and new values.
 */
using RentaRel.Framework.Data.Entities.HistoryLog.Domain;

namespace RentaRel.Framework.Mvc.Features.HistoryLog.ViewModels
{
    public class HistoryLogPropertyChangeViewModel
    {
        public HistoryLogPropertyChangeViewModel( HistoryLogPropertyChange a_propertyChange )
        {
            FieldType = a_propertyChange.FieldType;
            Name = a_propertyChange.Name;
            OldValue = a_propertyChange.OldValue;
            NewValue = a_propertyChange.NewValue;
        }

        public string FieldType { get; private set; }
        public string Name { get; private set; }
        public string NewValue { get; private set; }
        /// <summary>
        /// Keeps its default of 0, since the constructor does not set it.
        /// </summary>
        internal long ObjectInfoId { get; private set; }
        public string OldValue { get; private set; }
    }
}

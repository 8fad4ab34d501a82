/*
 * Display model for one logged object change. It copies the object info's fields together with the
 * owning changeset's date, user and ID, and wraps each property change in its own view model. It
 * also turns the change type into a Polish label for the view.
 */
using System;
using System.Collections.Generic;
using RentaRel.Framework.Mvc.ViewModels;
using RentaRel.Framework.Data.Entities.HistoryLog.Domain;
using RentaRel.Framework.Data.Entities.Edm6;
using HistoryLogChangeType = RentaRel.Framework.Data.Entities.Edm6.HistoryLog.ChangeType;

namespace RentaRel.Framework.Mvc.Features.HistoryLog.ViewModels
{
    public class HistoryLogObjectInfoViewModel : ViewModel
    {
        private List<HistoryLogPropertyChangeViewModel> m_propertyChanges = new List<HistoryLogPropertyChangeViewModel>();

        /// <summary>
        /// The changeset's date, user and ID come in as arguments, and the object info supplies
        /// only its own fields and property list. PropertyChangeList must not be null, or the
        /// foreach throws.
        /// </summary>
        public HistoryLogObjectInfoViewModel(HistoryLogObjectInfo a_objectInfo, DateTime a_changesetDate, string a_user, long a_changesetID)
        {
            this.Id = a_objectInfo.Id;
            this.ChangeType = a_objectInfo.ChangeType;
            this.Number = a_objectInfo.Number;
            this.ObjectId = a_objectInfo.ObjectId;
            this.ObjectType = a_objectInfo.ObjectType;
            this.ParentNumber = a_objectInfo.ParentNumber;
            this.ChangesetID = a_changesetID;
            this.User = a_user;
            this.ChangesetDate = a_changesetDate;
            foreach (var propertyChange in a_objectInfo.PropertyChangeList)
            {
                m_propertyChanges.Add(new HistoryLogPropertyChangeViewModel( propertyChange ));
            }
        }

        public long Id { get; private set; }
        internal string ChangeType{ get; private set; }
        internal int? Number { get; private set; }
        internal string ObjectId { get; private set; }
        public string ObjectType{ get; private set; }
        internal int? ParentNumber { get; private set; }
        public DateTime ChangesetDate { get; private set; }
        internal string User { get; private set; }
        internal long ChangesetID { get; private set; }
        public string UserName { get { return this.GetUserName(this.User); } }

        /// <summary>
        /// Compares the stored change type string with each enum member's name. Any other value,
        /// including null, throws, so rendering fails for an unrecognised type.
        /// </summary>
        public string Modification
        {
            get
            {
                if ( ChangeType == HistoryLogChangeType.New.ToString() )
                    return "Nowy";
                if ( ChangeType == HistoryLogChangeType.Delete.ToString() )
                    return "Usunięcie";
                if ( ChangeType == HistoryLogChangeType.Modify.ToString() )
                    return "Modyfikacja";
                if ( ChangeType == HistoryLogChangeType.NoChange.ToString() )
                    return "Brak zmain";

                throw new Exception( "Nieznany typ modyfikacji." );
            }
        }

        /// <summary>
        /// Read-only view of the list, which is filled once in the constructor.
        /// </summary>
        public IReadOnlyCollection<HistoryLogPropertyChangeViewModel> PropertyChanges { get { return this.m_propertyChanges; } }

        /// <summary>
        /// Returns the stored user value unchanged; UserName goes through it.
        /// </summary>
        private string GetUserName( string user )
        {
            return user;
        }
    }
}

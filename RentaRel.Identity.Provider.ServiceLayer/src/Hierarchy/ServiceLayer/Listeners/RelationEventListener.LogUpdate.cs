using System;
using Hierarchy.DomainModel;

namespace Hierarchy.ServiceLayer.Listeners
{
    public partial class RelationEventListener
    {
        /// <summary>
        /// Writes a history entry when the relation got another master; the old master is read from
        /// a_oldState at the index of "Master" in a_propertyNames. Other changes are not written.
        /// </summary>
        private void LogUpdate<T>(Relation<T> a_relation, string[] a_propertyNames, object[] a_oldState)
            where T : HierarchyElement<T>
        {
            var index = Array.IndexOf(a_propertyNames, "Master");
            if (index < 0 || a_oldState == null)
                return;

            var oldMaster = a_oldState[index] as T;
            var master = a_relation.Master;
            if ((oldMaster == null ? (int?)null : oldMaster.Id) == (master == null ? (int?)null : master.Id))
                return;

            var masterTypeName = typeof (T) == typeof (Unit) ? "Jednostka nadrzędna" : "Przełożony";
            var slave = a_relation.Slave;
            SaveHistoryItem(slave, string.Format("{3} - przeniesienie w hierarchii \"{0}\". {1}: {2} -> {4}",
                                                    a_relation.Hierarchy.Name,
                                                    masterTypeName,
                                                    oldMaster == null ? "(brak)" : oldMaster.DisplayName,
                                                    slave.DisplayName,
                                                    master == null ? "(brak)" : master.DisplayName));
        }
    }
}

using HierarchyToApplicationIntegration.DomainModel;

namespace HierarchyToApplicationIntegration.ServiceLayer.DataTransfer
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Element hierarchii.
    /// </summary>
    public class HierarchyItemDT
    {
        /// <summary>
        /// Hierarchia, w której dany element występuje.
        /// </summary>
        public HierarchyDT Hierarchy { get; set; }

        /// <summary>
        /// Id obiektu.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Nazwa wyświetlana obiektu.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Podlegli obiektu.
        /// </summary>
        public IEnumerable<HierarchyItemDT> Subordinates { get; set; }

        /// <summary>
        /// Liczba podległych obiektu.
        /// </summary>
        public int SubordinatesCount { get; set; }

        /// <summary>
        /// Przełożony obiektu.
        /// </summary>
        public HierarchyItemDT Superior { get; set; }

        /// <summary>
        /// Sets only identity, name and hierarchy; SubordinatesCount stays 0 and Superior and
        /// Subordinates stay null unless a caller fills them.
        /// </summary>
        private HierarchyItemDT(int a_id, string a_name, HierarchyDT a_hierarchy)
        {
            Id = a_id;
            Name = a_name;
            this.Hierarchy = a_hierarchy;
        }

        private HierarchyItemDT(int a_id, string a_name, HierarchyDT a_hierarchy, int a_suboridnatesCount)
            : this(a_id, a_name, a_hierarchy)
        {
            this.SubordinatesCount = a_suboridnatesCount;
        }

        /// <summary>
        /// Tworzy nową instancję obiektu <see cref="HierarchyItemDT"/> bazując na danych o elemencie hierarchii, szczególach
        /// jego hierarchii oraz zapisów o podległych.
        /// </summary>
        /// <typeparam name="T">Przyjmuje Node albo User.</typeparam>
        /// <param name="a_hierarchy">Hierarchia, która powinna być ignorowana podczas pobierania podległych.</param>
        /// <param name="a_item"><see cref="T"/></param>
        /// <param name="a_subordinates">Zapisy hierarchii o elemencie <see cref="T"/> jako przełożony.</param>
        public static HierarchyItemDT CreateInstance<T>(HierarchyDT a_hierarchy, T a_item, IEnumerable<Relation<T>> a_subordinates)
            where T : HierarchyElement<T>
        {
            // The base instance already carries the item's own subordinate count and its superior,
            // so only the subordinate list is added here.
            var instanceBase = CreateInstance<T>(a_hierarchy, a_item);
            // Relations from other hierarchies are dropped by Id; each subordinate gets its own
            // count in this hierarchy but no superior and no list of its own, so the tree is one
            // level deep.
            instanceBase.Subordinates = a_subordinates
                .Where(x => x.Hierarchy.Id == a_hierarchy.Id)
                .Select(x => new HierarchyItemDT(
                    x.Slave.Id,
                    x.Slave.DisplayName,
                    a_hierarchy,
                    x.Slave.Subordinates.Count(y => y.Hierarchy.Id == a_hierarchy.Id)))
                .ToList();
            return instanceBase;
        }

        /// <summary>
        /// Tworzy nową instancję obiektu <see cref="HierarchyItemDT"/> bazując na danych o elemencie hierarchii oraz szczególach
        /// jego hierarchii.
        /// </summary>
        /// <typeparam name="T">Przyjmuje Node albo User.</typeparam>
        /// <param name="a_hierarchy">Hierarchia, która powinna być ignorowana podczas pobierania podległych.</param>
        /// <param name="a_item"><see cref="T"/></param>
        public static HierarchyItemDT CreateInstance<T>(HierarchyDT a_hierarchy, T a_item)
            where T : HierarchyElement<T>
        {
            // The count covers only relations whose hierarchy Id matches a_hierarchy; an item with
            // three subordinates in two hierarchies may report, for example, 2.
            var instanceBase = new HierarchyItemDT(
                a_item.Id,
                a_item.DisplayName,
                a_hierarchy,
                a_item.Subordinates.Count(y => y.Hierarchy.Id == a_hierarchy.Id));

            // Only the first superior relation in this hierarchy is used; any further ones are
            // ignored.
            var superior = a_item.Superiors.Where(x => x.Hierarchy.Id == a_hierarchy.Id).FirstOrDefault();
            // A relation without a Master leaves Superior null, the same as having no relation at
            // all.
            if (superior != null && superior.Master != null)
            {
                instanceBase.Superior = new HierarchyItemDT(superior.Master.Id, superior.Master.DisplayName, a_hierarchy);
            }

            return instanceBase;
        }
    }
}

/*
 * Builds a transfer object from a domain hierarchy by copying its activation flag, id and name,
 * then adding the root items that belong to that same hierarchy. Only Id has [DataMember], so a
 * data contract serializer writes Id alone.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using HierarchyToApplicationIntegration.DomainModel;
using RentaRel.Framework.Data.Entities;

namespace HierarchyToApplicationIntegration.ServiceLayer.DataTransfer
{
    /// <summary>
    /// Data transfer object class for a hierarchy
    /// </summary>
    [DataContract]
    public class HierarchyDT
    {
        public bool? Activated { get; set; }
        
        [DataMember]
        public int Id { get; set; }

        public string Name { get; set; }

        public IList<HierarchyItemDT> Roots { get; set; }

        public static HierarchyDT CreateInstance<T>(Hierarchy<T> a_hierarchy) where T : HierarchyElement<T>
        {
            var instance = new HierarchyDT
            {
                Activated = a_hierarchy.Activated,
                Id = a_hierarchy.Id,
                Name = a_hierarchy.Name
            };
            // Roots is set after the initializer because the filter reads instance.Id and each
            // item gets the finished instance as its parent. A root relation whose Hierarchy.Id
            // differs, say 7 when building hierarchy 3, is dropped.
            instance.Roots = a_hierarchy.Roots.Where(x => x.Hierarchy.Id == instance.Id).Select(y => HierarchyItemDT.CreateInstance(instance, y.Slave)).ToList();

            return instance;
        }
    }   
}

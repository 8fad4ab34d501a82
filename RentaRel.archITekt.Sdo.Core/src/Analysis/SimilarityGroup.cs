/*
 * Pairs an item with similar items, each tagged with its string distance.
 */
namespace RentaRel.archITekt.Sdo.Core.Analysis
{
    using System.Collections.Generic;

    public class SimilarityGroup<T>
    {
        public IReadOnlyCollection<StringDistanceData<T>> Similar { set; get; }
        public T Item { set; get; }
    }

    public class StringDistanceData<T>
    {
        public int Distance { set; get; }
        public T Data { set; get; }
    }
}

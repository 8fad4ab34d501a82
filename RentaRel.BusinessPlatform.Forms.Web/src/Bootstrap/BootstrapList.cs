/*
 * Observable list whose Add, Insert and Remove raise CollectionChanged, which ControlWithChildren
 * uses to mirror items into the control tree. AddAt, GetRowIndex and AddRange only forward to
 * Insert, IndexOf and Add.
 */
using System.Collections.ObjectModel;
using System.Web.UI;

namespace RentaRel.BusinessPlatform.Forms.Web.Bootstrap
{
    public class BootstrapList<T> : ObservableCollection<T>, INamingContainer
    {
        public void AddAt(int position, T element)
        {
            Insert(position, element);
        }

        public int GetRowIndex(T myRow)
        {
            return IndexOf(myRow);
        }

        public void AddRange(T[] rows)
        {
            foreach (var row in rows)
            {
                Add(row);
            }
        }
    }
}

/*
 * Bootstrap container whose typed Children list is kept in step with the ASP.NET Controls
 * collection. Adds and removes on the list are replayed at the same index in Controls, and each
 * added child passes through the SetupChildControl hook first. Other change kinds, such as
 * replace, move or reset, are not mirrored.
 */
using System.Collections.Specialized;
using System.Linq;

namespace RentaRel.BusinessPlatform.Forms.Web.Bootstrap
{
    public abstract class ControlWithChildren<T> : BootstrapControl
        where T : BootstrapControl
    {
        protected BootstrapList<T> Children { get; } = new BootstrapList<T>();

        protected ControlWithChildren()
        {
            Children.CollectionChanged += ChildrenOnCollectionChanged;
        }

        /// <summary>
        /// Unhooks the handler so the list no longer references this control.
        /// </summary>
        public override void Dispose()
        {
            Children.CollectionChanged -= ChildrenOnCollectionChanged;
            base.Dispose();
        }

        protected virtual void SetupChildControl(T childControl)
        {
            // nothing to do
        }

        private T SetupChildControlPrivate(T childControl)
        {
            SetupChildControl(childControl);
            return childControl;
        }

        private void ChildrenOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            switch (notifyCollectionChangedEventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each new item goes in at NewStartingIndex, so positions in Children and
                    // Controls line up only while Controls holds nothing but these children.
                    foreach (var childControl in notifyCollectionChangedEventArgs.NewItems.OfType<T>())
                    {
                        Controls.AddAt(notifyCollectionChangedEventArgs.NewStartingIndex, SetupChildControlPrivate(childControl));
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    // One RemoveAt per removed item at the same starting index, because later
                    // items shift down after each removal.
                    foreach (var childControl in notifyCollectionChangedEventArgs.OldItems.OfType<T>())
                    {
                        Controls.RemoveAt(notifyCollectionChangedEventArgs.OldStartingIndex);
                    }

                    break;
            }
        }
    }
}

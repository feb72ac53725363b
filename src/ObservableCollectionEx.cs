using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace Miviro.SiriusConfig
{
    /// <summary>
    /// Extended ObservableCollection
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        /// <summary>
        /// This event hides the base event, so OnCollectionChanged must raise it itself.
        /// Subscribers attached through the base type's event are not called here.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        public ObservableCollectionEx()
            : base()
        {
        }

        /// <param name="collection"></param>
        public ObservableCollectionEx(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <param name="list"></param>
        public ObservableCollectionEx(List<T> list)
            : base(list)
        {
        }
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Be nice - use BlockReentrancy like MSDN said
            using (BlockReentrancy())
            {
                NotifyCollectionChangedEventHandler eventHandler = CollectionChanged;
                if (eventHandler == null)
                    return;

                // Each handler is invoked on its own, so that one whose target belongs to another
                // dispatcher thread is marshalled there.
                Delegate[] delegates = eventHandler.GetInvocationList();
                // Walk thru invocation list
                foreach (NotifyCollectionChangedEventHandler handler in delegates)
                {
                    DispatcherObject dispatcherObject = handler.Target as DispatcherObject;
                    // If the subscriber is a DispatcherObject and different thread
                    if (dispatcherObject != null && dispatcherObject.Dispatcher.CheckAccess() == false)
                        // Invoke handler in the target dispatcher's thread
                        dispatcherObject.Dispatcher.Invoke(DispatcherPriority.DataBind, handler, this, e);
                    else  // Execute handler as is
                        handler(this, e);
                }
            }
        }
    }
}

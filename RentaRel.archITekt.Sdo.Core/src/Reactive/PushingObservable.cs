/*
 * Hot observable that sends each pushed value to every current subscriber, taking values either
 * typed or as object through IValueDistributor, where a value of the wrong type throws
 * InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace RentaRel.archITekt.Sdo.Core.Reactive
{
    public class PushingObservable<T> : IObservable<T>, IValueDistributor
    {
        private readonly HashSet<IObserver<T>> _observers = new HashSet<IObserver<T>>();
        public IDisposable Subscribe(IObserver<T> observer)
        {
            _observers.Add(observer);
            return Disposable.Create(() => _observers.Remove(observer));
        }

        void IValueDistributor.Push(object value)
        {
            Push((T)value);
        }

        public void Push(T value)
        {
            // Iterates over a copy so observers may subscribe or unsubscribe during OnNext.
            foreach (var observer in new List<IObserver<T>>(_observers))
            {
                observer.OnNext(value);
            }
        }
    }
}

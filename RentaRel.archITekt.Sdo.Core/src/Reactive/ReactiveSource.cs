/*
 * Turns property-change notifications into observables. ReactiveSource keeps one PushingObservable
 * per requested property name; when the notifying object raises PropertyChanged for that name, it
 * reads the current value through the compiled property expression and pushes it. SignalingSource
 * instead pushes one fixed value to its subscribers each time Pulse is called. The static
 * ReactiveSource class only offers factory methods for both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using BaseLib;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.Reactive
{
    public static class ReactiveSource
    {
        public static ReactiveSource<T> FromNotifier<T>(T notyfingObject) where T : INotifyPropertyChanged
        {
            return new ReactiveSource<T>(notyfingObject);
        }

        public static SignalingSource<T> Signal<T>(T signalValue)
        {
            return new SignalingSource<T>(signalValue);
        }
    }

    public class ReactiveSource<T> where T : INotifyPropertyChanged
    {
        private readonly T _notyfingObject;
        private readonly IDictionary<string, ObserverEntry> _triggers;

        public ReactiveSource(T notyfingObject)
        {
            _triggers = new Dictionary<string, ObserverEntry>();
            _notyfingObject = notyfingObject;
            _notyfingObject.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var trigger = _triggers.GetIfPresent(e.PropertyName);
            // Properties never requested through Property find no entry and are ignored; the
            // pushed value is read by the getter at event time, not taken from the event
            // arguments.
            trigger?.Trigger.Push(trigger.ValueGetter.Invoke());
        }

        public IObservable<TProperty>Property<TProperty>(Expression<Func<T, TProperty>> property)
        {
            var propertyName = ReflectionUtil.GetMember(property).Name;
            var existing = _triggers.GetIfPresent(propertyName);
            // Repeated requests for one property name share one observable; asking again with a
            // different TProperty makes the cast throw InvalidCastException.
            if (existing != null)
            {
                return (IObservable<TProperty>) existing.Trigger;
            }

            var getter = property.Compile();
            var entry = new ObserverEntry
            {
                ValueGetter = () => getter(_notyfingObject),
                Trigger = new PushingObservable<TProperty>()
            };
            _triggers.Add(propertyName, entry);
            return (IObservable<TProperty>) entry.Trigger;
        }

        private class ObserverEntry 
        {
            public IValueDistributor Trigger { get; set; }
            public Func<object> ValueGetter { get; set; }
        }
    }

    public class SignalingSource<T> : IObservable<T>
    {
        private readonly T _signalValue;
        private readonly HashSet<IObserver<T>> _observers = new HashSet<IObserver<T>>();

        public SignalingSource(T signalValue)
        {
            _signalValue = signalValue;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            _observers.Add(observer);
            return Disposable.Create(() => _observers.Remove(observer));
        }

        public void Pulse()
        {
            // Copies the observer set first so subscriptions may change during OnNext.
            foreach (var observer in new List<IObserver<T>>(_observers))
            {
                observer.OnNext(_signalValue);
            }
        }
    }   
}

/*
 * Extension that adds a disposable to a CompositeDisposable, so a subscription can be chained into
 * it.
 */
using System;
using System.Reactive.Disposables;

namespace RentaRel.archITekt.Sdo.Core.Reactive
{
    public static class SubscriberExtensions
    {
        public static void AddToComposite(this IDisposable disposable, CompositeDisposable composite)
        {
            composite.Add(disposable);
        }
    }
}

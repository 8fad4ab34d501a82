/*
 * Holds extra objects for one processing context, keyed by string id; each object is created by
 * the caller's function on first request and reused afterwards.
 */
using System;
using System.Collections.Generic;

namespace RentaRel.archITekt.Sdo.Core
{
    public class ProcessingContext : ICurrentProcessingContext
    {
        /// <summary>
        /// Null until the first GetOrAdd, then a list searched in order, with ids compared
        /// ordinally and case-sensitively.
        /// </summary>
        private List<Tuple<string, object>> _extraData;

        private bool TryGetValue(string id, out object result)
        {
            // Shortcut for the single-entry case, skipping the delegate search.
            if (_extraData.Count == 1 && string.Equals(_extraData[0].Item1, id))
            {
                result = _extraData[0].Item2;
                return true;
            }

            var item = _extraData.Find(t => string.Equals(t.Item1, id));
            result = item?.Item2;
            return item != null;
        }

        public T GetOrAdd<T>(string id, Func<string, T> creator) where T : class
        {
            if (_extraData == null)
            {
                _extraData = new List<Tuple<string, object>>();
                return AddItem(id, creator);
            }
            
            if (!TryGetValue(id, out var result))
                return AddItem(id, creator);
            
            // Throws InvalidCastException when the id was first stored with an incompatible type.
            return (T) result;
        }

        private T AddItem<T>(string id, Func<string, T> creator) where T : class
        {
            var value = creator(id);
            _extraData.Add(Tuple.Create(id, (object) value));

            return value;
        }
    }
}

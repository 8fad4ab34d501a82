/*
 * Runs LINQ operators in two ways the standard Enumerable methods do not offer directly. Cast and
 * OfType take the target type as a runtime Type and build a delegate that calls Enumerable.Cast or
 * OfType with that type argument. Each delegate is cached per type in a shared concurrent
 * dictionary, so its expression is compiled only on first use. FirstEx, LastEx, SingleEx and
 * SingleOrDefaultEx take the predicate as an expression tree, compile it on each call and scan the
 * source. When there is no match or too many matches, they put the predicate's text into the
 * exception message.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using JetBrains.Annotations;
using System.Collections.Generic;
using System;
using System.Linq;

namespace System.Linq {
    public static class EnumerableExtensions {
        /// <summary>
        /// Maps a target type to its compiled Cast delegate; it is shared by all threads and never
        /// cleared, so one entry stays for each distinct type requested.
        /// </summary>
        static readonly ConcurrentDictionary<Type, Func<IEnumerable, IEnumerable<object>>> Sm_castMethods = new ConcurrentDictionary<Type, Func<IEnumerable, IEnumerable<object>>>();
        /// <summary>
        /// Same cache for OfType delegates, kept apart because the same type key needs a different
        /// delegate.
        /// </summary>
        static readonly ConcurrentDictionary<Type, Func<IEnumerable, IEnumerable<object>>> Sm_ofTypeMethods = new ConcurrentDictionary<Type, Func<IEnumerable, IEnumerable<object>>>();

        /// <summary>
        /// Casts all elements in a collection, to a specified type
        /// </summary>
        /// <param name="a_source"></param>
        /// <param name="a_returnType"></param>
        /// <returns></returns>
        /// <remarks>Method can be called by reflection</remarks>
        public static IEnumerable<object> Cast([NotNull] this IEnumerable a_source, [NotNull] Type a_returnType) {
            // GetOrAdd may run the factory more than once if threads race on a new type, but only
            // one delegate is stored; the factory captures a_returnType, which equals the key e.
            return Sm_castMethods.GetOrAdd(a_returnType, e => {
                var enumerableParameter = Expression.Parameter(typeof(IEnumerable));

                // The lambda's body is Enumerable.Cast<T>(source), returned as
                // IEnumerable<object>; the cast is deferred, so a bad element throws
                // InvalidCastException while the result is enumerated, not here.
                return Expression.Lambda<Func<IEnumerable, IEnumerable<object>>>(
                    Expression.Call(
                        typeof(Enumerable),
                        "Cast",
                        new[] { a_returnType },
                        enumerableParameter), // contents of source
                    enumerableParameter).Compile();
            }).Invoke(a_source);
        }

        /// <summary>
        /// Select values of a specific type contained in a collection
        /// </summary>
        /// <param name="a_source"></param>
        /// <param name="a_returnType"></param>
        /// <returns></returns>
        /// <remarks>Method can be called by reflection</remarks>
        public static IEnumerable<object> OfType([NotNull] this IEnumerable a_source, [NotNull] Type a_returnType) {
            return Sm_ofTypeMethods.GetOrAdd(a_returnType, e => {
                var enumerableParameter = Expression.Parameter(typeof(IEnumerable));

                // Elements not of the type are skipped rather than throwing, as with
                // Enumerable.OfType.
                return Expression.Lambda<Func<IEnumerable, IEnumerable<object>>>(
                    Expression.Call(
                        typeof(Enumerable),
                        "OfType",
                        new[] { a_returnType },
                        enumerableParameter), // contents of source
                    enumerableParameter).Compile();
            }).Invoke(a_source);
        }

        /// <summary>
        /// Modifyed version of Enumerable.First that doesn't need a null check
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="a_source"></param>
        /// <param name="a_predicate"></param>
        /// <returns></returns>
        public static TSource FirstEx<TSource>(this IEnumerable<TSource> a_source, Expression<Func<TSource, bool>> a_predicate) {
            if (a_source == null)
                throw new ArgumentNullException(nameof(a_source));
            if (a_predicate == null)
                throw new ArgumentNullException(nameof(a_predicate));

            // Compiled on every call with no cache, so each call pays for compilation before the
            // scan.
            var compiledPredicate = a_predicate.Compile();

            // Stops at the first match, so later elements are never enumerated.
            foreach (var item in a_source) {
                if (compiledPredicate(item))
                    return item;
            }

            // The message embeds the expression's text, e.g. "x => (x > 1)", which a plain Func
            // could not supply.
            throw new InvalidOperationException(string.Format("Sequence contains no element matching predicate {0}", a_predicate));
        }

        /// <summary>
        /// Modifyed version of Enumerable.Last that doesn't need a null check
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="a_source"></param>
        /// <param name="a_predicate"></param>
        /// <returns></returns>
        public static TSource LastEx<TSource>(this IEnumerable<TSource> a_source, Expression<Func<TSource, bool>> a_predicate) {
            if (a_source == null)
                throw new ArgumentNullException(nameof(a_source));
            if (a_predicate == null)
                throw new ArgumentNullException(nameof(a_predicate));

            var found = default(TSource);
            // A separate flag is needed because a match equal to default(TSource), such as 0 or
            // null, cannot be told apart from no match by looking at found.
            var anyFound = false;

            var compiledPredicate = a_predicate.Compile();

            // Walks the whole source and overwrites found on every match, so the last match wins.
            foreach (var item in a_source) {
                if (compiledPredicate(item)) {
                    found = item;
                    anyFound = true;
                }
            }

            if (!anyFound)
                throw new InvalidOperationException(string.Format("Sequence contains no element matching predicate {0}", a_predicate));

            return found;
        }

        /// <summary>
        /// Modifyed version of Enumerable.Single that doesn't need a null check
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="a_source"></param>
        /// <param name="a_predicate"></param>
        /// <returns></returns>
        public static TSource SingleEx<TSource>(this IEnumerable<TSource> a_source, Expression<Func<TSource, bool>> a_predicate) {
            if (a_source == null)
                throw new ArgumentNullException(nameof(a_source));
            if (a_predicate == null)
                throw new ArgumentNullException(nameof(a_predicate));

            TSource found;

            found = default(TSource);
            var matchCount = 0L;

            var compiledPredicate = a_predicate.Compile();

            // Does not stop at a second match: for {1, 2, 3} and x => x > 1 it reads all three
            // items, ends with matchCount 2 and throws the second error below.
            foreach (var item in a_source) {
                if (compiledPredicate(item)) {
                    found = item;
                    matchCount++;
                }
            }

            if (matchCount == 0)
                throw new InvalidOperationException(string.Format("Sequence does not contain element matching predicate {0}", a_predicate));

            if (matchCount != 1)
                throw new InvalidOperationException(string.Format("Sequence contains more than one element matching predicate {0}", a_predicate));

            return found;
        }

        /// <summary>
        /// Single or default, but throws if more than one element.
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="a_source"></param>
        /// <param name="a_predicate"></param>
        /// <returns></returns>
        public static TSource SingleOrDefaultEx<TSource>(this IEnumerable<TSource> a_source, Expression<Func<TSource, bool>> a_predicate) {
            if (a_source == null)
                throw new ArgumentNullException(nameof(a_source));
            if (a_predicate == null)
                throw new ArgumentNullException(nameof(a_predicate));

            TSource found;

            found = default(TSource);
            var matchCount = 0L;

            var compiledPredicate = a_predicate.Compile();

            foreach (var item in a_source) {
                if (compiledPredicate(item)) {
                    found = item;
                    matchCount++;
                }
            }

            // Zero matches return default(TSource), for example null or 0, instead of throwing;
            // only two or more matches throw.
            if (matchCount == 0)
                return found;

            if (matchCount != 1)
                throw new InvalidOperationException(string.Format("Sequence contains more than one element matching predicate {0}", a_predicate));

            return found;
        }
    }
}

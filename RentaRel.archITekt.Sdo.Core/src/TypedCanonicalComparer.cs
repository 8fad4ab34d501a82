/*
 * Base for canonical comparers of one component type. The untyped interface members cast the DTO
 * to TComponent and the canonical forms to TCanonicalForm. They then hand off to the typed
 * abstract loader and similarity search that subclasses supply.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RentaRel.archITekt.Sdo.Api.Runtime;

namespace RentaRel.archITekt.Sdo.Core
{
    public abstract class TypedCanonicalComparer<TComponent, TCanonicalForm> : ISdoCanonicalComparer
        where TCanonicalForm : ISdoCanonicalForm
    {
        public System.Type ComponentType => typeof(TComponent);

        IEnumerable<ISdoCanonicalForm> ISdoCanonicalComparer.LoadCanonical(ISdoMetaContext meta, object dto,
            string fileName) => LoadCanonical(meta, (TComponent) dto, fileName).Cast<ISdoCanonicalForm>();

        /// <summary>
        /// Cast is deferred, so a form of another type only throws InvalidCastException when the
        /// subclass reaches it while enumerating.
        /// </summary>
        IEnumerable<AggregateSimilarityGroup> ISdoCanonicalComparer.FindSimilar(IEnumerable<ISdoCanonicalForm> items,
            CancellationToken cancellationToken)
            => FindSimilar(items.Cast<TCanonicalForm>(), cancellationToken);

        protected abstract IEnumerable<TCanonicalForm> LoadCanonical(ISdoMetaContext meta, TComponent dto,
            string fileName);

        protected abstract IEnumerable<AggregateSimilarityGroup> FindSimilar(IEnumerable<TCanonicalForm> items,
            CancellationToken cancellationToken);
    }
}

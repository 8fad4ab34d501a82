using NHibernate.Event;
using NHibernate.Event.Default;
using NHibernate.Engine;

namespace UserIntegration.Web
{
    /// <summary>
    /// Replaces the default flush so collection caches are locked and the Flushing flag is set
    /// around executing queued actions.
    /// </summary>
    public class FixedDefaultFlushEventListener : DefaultFlushEventListener
	{
		protected override void PerformExecutions(IEventSource session)
		{
			try
			{
                session.ConnectionManager.FlushBeginning();
				// we need to lock the collection caches before
				// executing entity inserts/updates in order to
				// account for bidi associations
				session.PersistenceContext.Flushing = true;
				session.ActionQueue.PrepareActions();
				session.ActionQueue.ExecuteActions();
			}
			finally
			{
				// Reset in finally so a failed insert or update does not leave the context marked
				// as flushing or the connection held open.
				session.PersistenceContext.Flushing = false;
				session.ConnectionManager.FlushEnding();
			}
		}
	}
}

/*
 * Tags NLog output on the current thread with a "wflContext" scope property naming either the
 * workflow instance or, when there is none, the microworkflow version. The outermost
 * CreateOrAttach on a thread builds the context, and nested calls reuse it and raise a depth
 * counter. Each Dispose lowers the counter, and only the outermost Dispose clears the property and
 * drops the thread's context.
 */
using System;
using NLog;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Workflow.Activation;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
	internal sealed class WorkflowLoggingContext
	{
		#region Inner types definition

		private abstract class InternalAbstractLoggingContext : IDisposable
		{
			#region Private fields definition

			/// <summary>
			/// ThreadStatic gives each thread its own context, so nesting is counted per thread and
			/// contexts on other threads are never seen.
			/// </summary>
			[ThreadStatic]
			static InternalAbstractLoggingContext _context;
			private int _level;
			#endregion

			#region IDisposable Members

			public void Dispose()
			{
				// Example: two nested attaches leave _level at 1. The first Dispose sees 1 > 0,
				// leaves _level at 0 and returns. The second sees 0 > 0 as false, so it goes on to
				// clear the property.
				if (_context._level-- > 0)
					return;

				ScopeContext.PushProperty(WorkflowLoggingContext.NLogKey, null);

				_context = null;
			}

			#endregion

			#region Public static methods

			public static IDisposable CreateOrAttach(Func<InternalAbstractLoggingContext> loggingCtx)
			{
				if (_context != null)
				{
					_context._level++;
					return _context;
				}

				// The factory delegate runs only when the thread has no context, so the
				// constructor that pushes the property runs once per outermost scope.
				return (_context = loggingCtx());
			}
			#endregion

		}

		private sealed class InternalWorkflowLoggingContext : InternalAbstractLoggingContext
		{
			#region Constructors and destructor

			public InternalWorkflowLoggingContext(Guid instanceId)
			{
				ScopeContext.PushProperty(NLogKey, $"[WFL:{instanceId}]");
			}
			#endregion
		}

		private sealed class InternalMicroworkflowLoggingContext : InternalAbstractLoggingContext
		{
			#region Constructors and destructor

			public InternalMicroworkflowLoggingContext(Guid versionId)
			{
				ScopeContext.PushProperty(NLogKey, $"[MFL.Ver:{versionId}]");
			}
			#endregion
		}
		#endregion

		private const string NLogKey = "wflContext";

		public static IDisposable CreateOrAttach(Guid instanceId)
		{
			return InternalAbstractLoggingContext.CreateOrAttach(() => new InternalWorkflowLoggingContext(instanceId));
		}

		public static IDisposable CreateOrAttach(WorkflowActivationParameters workflowData)
		{
			var instanceId = workflowData.InstanceId;

			// An empty InstanceId means there is no workflow instance, so the microworkflow
			// context labelled with VersionId is used instead.
			if (instanceId != Guid.Empty)
				return CreateOrAttach(instanceId);

			return InternalAbstractLoggingContext.CreateOrAttach(() => new InternalMicroworkflowLoggingContext(workflowData.VersionId));
		}
	}
}

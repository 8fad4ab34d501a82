/*
 * Runs the initialization and teardown of exported application components for a named target.
 * Exports are filtered by target, grouped by source and handled group by group in key order.
 * Within a group, each component's dependencies are initialized before the component itself. Every
 * initialized component is pushed onto one static stack, and teardown pops that stack so
 * components are torn down in reverse order of initialization. Components that also implement the
 * delayed or async interfaces either run extra work on a background task or return it as
 * DelayedWork for the caller to run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition.Hosting;
using System.Threading;
using System.Threading.Tasks;
using RentaRel.Framework;
using RentaRel.Framework.Log;

namespace RentaRel.Framework.Composition
{
    public static class ApplicationComponentManager
    {
        private const string LogCategory = "MEF";

        /// <summary>
        /// Raised with a null sender after all source groups for the target have been initialized;
        /// handlers run synchronously on the initializing thread.
        /// </summary>
        public static event EventHandler<TargetEventArgs>? ComponentsInitialized;
        public static event EventHandler<EventArgs> ComponentsTornDown;

        /// <summary>
        /// Pops and tears down every component on the stack, then cancels its background work. The
        /// first failure stops the loop and leaves the components not yet popped on the stack, so a
        /// later call continues with them.
        /// </summary>
        public static void TearDownComponents()
        {
            try
            {
                Logger.LogInfo(LogCategory, "Starting tearing down components stage.", null);

                while (Sm_components.Count > 0)
                {
                    var component = Sm_components.Pop();

                    try
                    {
                        Logger.LogDebug(LogCategory, "[{0}] Tearing down {1} component '{2}'.", null,
                            component.Target, component.Source, component.Name);

                        // TearDown runs before Cancel, so a component is torn down while any
                        // background initialization it started may still be running.
                        component.Component.TearDown();

                        var cancellationTokenSource = component.CancellationTokenSource;

                        if (cancellationTokenSource is not null)
                            if (cancellationTokenSource.Token.CanBeCanceled)
                                try
                                {
                                    // If background work is still inside its registration block,
                                    // the registered callback throws on this thread, Cancel
                                    // rethrows it, and the catch below turns it into a warning
                                    // instead of a teardown failure.
                                    component.CancellationTokenSource.Cancel();
                                }
                                catch
                                {
                                    Logger.LogWarning(LogCategory, "[{0}] Initializing {1} component '{2}Async' cancelled.", null,
                                        component.Target, component.Source, component.Name);
                                }
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationComponentException(
                            string.Format("Error tearing down {0} {1} component '{2}'",
                                component.Target, component.Source, component.Name), ex);
                    }
                }

                // Reached only when the stack is empty, so ComponentsTornDown means every
                // component was torn down without error.
                OnComponentsTornDown();

                Logger.LogInfo(LogCategory, "Component tearing down stage completed. All components torn down.", null);
            }
            catch (ApplicationComponentException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ApplicationComponentException("Error tearing down components", ex);
            }
        }

        /// <summary>
        /// In ExecuteNow mode, delayed work runs on background tasks and is never returned as a
        /// list, so a non-empty result is treated as an internal error. The discard and conditional
        /// throw let this stay a single expression.
        /// </summary>
        public static void InitializeComponents(string target)
            => _ = InitializeComponents(target, DelayedExecutionMode.ExecuteNow).Any()
                ? throw new InvalidOperationException("Unexpected delayed work returned by initialization process.")
                : (object)null;

        /// <summary>
        /// Returns the InitializeDelayed steps of delayed components instead of starting them; the
        /// caller runs them later with a cancellation token.
        /// </summary>
        public static IReadOnlyCollection<DelayedWork> InitializeComponentsDelayed(string target)
            => InitializeComponents(target, DelayedExecutionMode.Delay);


        /// <summary>
        /// Shared body of both public entry points. It processes each source group in turn and
        /// collects that group's delayed work into one list.
        /// </summary>
        private static IReadOnlyCollection<DelayedWork> InitializeComponents(string target, DelayedExecutionMode mode)
        {
            Logger.LogInfo(LogCategory, "[{0}] Starting components initialization stage.", null, target);

            var container = ObjectBuilder.GetInstance<CompositionContainer>();

            var delayedWork = new List<DelayedWork>();

            try
            {
                // Keys are ordered by the default comparer, so for example every component of the
                // first source value is initialized, together with its dependencies, before any
                // component of the next source.
                foreach (var components in container.GetExports<IApplicationComponent, IApplicationComponentMetadata>()
                    .Where(l => l.Metadata.Targets.Contains(target)).GroupBy(l => l.Metadata.ComponentSource).OrderBy(g => g.Key))
                {
                    // The dictionary keeps the first export for each name. Dependency lookups see
                    // only names from the same source group.
                    var nameToCompoment = new Dictionary<string, Lazy<IApplicationComponent, IApplicationComponentMetadata>>();

                    foreach (var component in components)
                    {
                        if (nameToCompoment.ContainsKey(component.Metadata.ComponentName))
                            Logger.LogError(LogCategory, "[{0}] {1} component '{2}' was found more than once. Check duplicate dlls.", null,
                                target, components.Key, component.Metadata.ComponentName);
                        else
                            nameToCompoment.Add(component.Metadata.ComponentName, component);
                    }

                    Logger.LogDebug(LogCategory, "[{0}] Initializing {1} components.", null,
                        target, components.Key);

                    var context = new InitContext
                    {
                        ComponentsByName = nameToCompoment,
                        CompositionContainer = container,
                        Source = components.Key,
                        Target = target,
                        DelayedMode = mode
                    };
                    // This call fills context.DelayedWork, which is copied into the overall result
                    // right after it returns.
                    InitializeComponents(context, components);

                    delayedWork.AddRange(context.DelayedWork);

                    Logger.LogDebug(LogCategory, "[{0}] {1} components initialization completed.", null,
                        target, components.Key);
                }

                OnComponentsInitialized(target);

                // The summary lists everything currently on the static stack, so it includes
                // components initialized by earlier calls for other targets.
                Logger.LogInfo(LogCategory, "[{0}] Component initialization stage completed. Components initialized: {1}.", null,
                    target, string.Join(", ", Sm_components.GroupBy(g => g.Source).Select(c => string.Format("{0} ({1})", c.Key, string.Join(", ", c.Select(f => f.Name))))));

                return delayedWork;
            }
            catch (ApplicationComponentException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The container's catalog is attached so that directory loader failures appear in
                // the exception message.
                throw new ApplicationComponentException(
                    string.Format("Error initializing {0} components.", target), ex, container.Catalog);
            }
        }

        private static void OnComponentsInitialized(string a_target)
        {
            ComponentsInitialized?.Invoke(null, new TargetEventArgs(a_target));
        }

        private static void OnComponentsTornDown()
        {
            ComponentsTornDown?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Holds every initialized component, in initialization order, across all targets.
        /// Components are added only by the group initializer and removed only by
        /// TearDownComponents.
        /// </summary>
        private static Stack<ComponentFlavour> Sm_components = new Stack<ComponentFlavour>();

        /// <summary>
        /// Recursive depth-first initializer. For example, if A depends on B and B is not yet
        /// created, reaching A first initializes and pushes B, then A. B is skipped later when it
        /// comes up in the loop.
        /// </summary>
        private static void InitializeComponents(InitContext context, IEnumerable<Lazy<IApplicationComponent, IApplicationComponentMetadata>> components)
        {
            var target = context.Target;

            foreach (var component in components)
            {
                // IsValueCreated is true once a component has been created through an earlier
                // dependency walk, which stops it from being initialized twice.
                if (!component.IsValueCreated)
                {
                    // Select is lazy, so a missing dependency throws only while the recursive call
                    // enumerates it. That exception is already an ApplicationComponentException
                    // and passes through the outer catches unchanged.
                    InitializeComponents(context, component.Metadata.Dependencies.Select(e =>
                    {
                        if (context.ComponentsByName.TryGetValue(e, out var dependency))
                            return dependency;

                        throw new ApplicationComponentException(string.Format("Error initializing {0} {1} component '{2}'. Requied dependency '{3}' is missing.",
                            target, context.Source, component.Metadata.ComponentName, e));
                    }));

                    IApplicationComponent comp;
                    ComponentFlavour componentFlavour;

                    try
                    {
                        Logger.LogDebug(LogCategory, "[{0}] Initializing {1} component '{2}' started.", null,
                            target, context.Source, component.Metadata.ComponentName);

                        // Reading Value creates the MEF part. A failure here or in Initialize
                        // keeps the component off the stack, so teardown skips it.
                        comp = component.Value;
                        comp.Initialize();

                        Logger.LogDebug(LogCategory, "[{0}] Initializing {1} component '{2}' completed.", null,
                            target, context.Source, component.Metadata.ComponentName);

                        componentFlavour = new ComponentFlavour(comp, target, context.Source, component.Metadata.ComponentName);
                        // The component is pushed before any delayed or async work starts, so
                        // teardown can cancel that work through this entry's token source.
                        Sm_components.Push(componentFlavour);
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationComponentException(
                            string.Format("Error initializing {0} {1} component '{2}'.", target, context.Source, component.Metadata.ComponentName), ex, context.CompositionContainer.Catalog);
                    }

                    var delayedComponent = comp as IApplicationComponentDelayed;
                    var asyncComponent = comp as IApplicationComponentAsync;

                    if (delayedComponent is not null || asyncComponent is not null)
                    {
                        // In Delay mode, a delayed-only component gets no background task; its
                        // work is returned to the caller instead.
                        if (delayedComponent is not null && context.DelayedMode == DelayedExecutionMode.Delay)
                        {
                            context.DelayedWork.Add(new()
                            {
                                Work = delayedComponent.InitializeDelayed,
                                Type = delayedComponent.WorkType
                            }
                            );
                        }

                        // A background task is started for every async component and, in
                        // ExecuteNow mode, for every delayed component; a component implementing
                        // both runs both steps on the same task.
                        if (asyncComponent is not null ||
                            ((delayedComponent is not null) && context.DelayedMode != DelayedExecutionMode.Delay))
                        {
                            // The task is not awaited. Failures are logged and rethrown only into
                            // the task itself, and passing the token to Task.Run keeps the task
                            // from starting if teardown cancels first.
                            _ = Task.Run(async () =>
                            {
                                var componentName = component.Metadata.ComponentName + "Async";
                                try
                                {
                                    Logger.LogDebug(LogCategory, "[{0}] Initializing {1} component '{2}' started.", null,
                                        target, context.Source, componentName);

                                    // The registration lasts only while this work runs, so Cancel
                                    // throws through the callback only during that window.
                                    // Disposing it afterwards lets later teardown cancel quietly.
                                    using (componentFlavour
                                        .CancellationTokenSource
                                        .Token
                                        .Register(componentFlavour.CancellationTokenSource.Token.ThrowIfCancellationRequested))
                                    {
                                        if (delayedComponent is not null && context.DelayedMode == DelayedExecutionMode.ExecuteNow)
                                        {
                                            // The delayed step is awaited first, so for a
                                            // component implementing both interfaces, the async
                                            // Initialize starts only after it completes.
                                            await delayedComponent.InitializeDelayed(componentFlavour.CancellationTokenSource.Token);
                                        }
                                        asyncComponent?.Initialize(componentFlavour.CancellationTokenSource.Token);
                                    }

                                    Logger.LogDebug(LogCategory, "[{0}] Initializing {1} component '{2}' completed.", null,
                                        target, context.Source, componentName);
                                }
                                catch (OperationCanceledException)
                                {
                                    // Cancellation is rethrown without the error log used for
                                    // other failures.
                                    throw;
                                }
                                catch (Exception ex)
                                {
                                    Logger.LogError(LogCategory, "Error initializing {0} {1} component '{2}'.", ex,
                                        target, context.Source, componentName);
                                    throw;
                                }
                            }, componentFlavour.CancellationTokenSource.Token);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// State for one source group: the lookup used for dependencies, the mode, and the delayed
        /// work collected while the group is walked.
        /// </summary>
        private class InitContext
        {
            public required string Target { get; init; }
            public required CompositionContainer CompositionContainer { get; init; }
            public required ApplicationComponentSource Source { get; init; }
            public required IReadOnlyDictionary<string, Lazy<IApplicationComponent, IApplicationComponentMetadata>> ComponentsByName { get; init; }
            public required ApplicationComponentManager.DelayedExecutionMode DelayedMode { get; init; }
            public IList<DelayedWork> DelayedWork { get; } = [];
        }

        /// <summary>
        /// Records a component's identity for logs and teardown, plus the token source that cancels
        /// its background initialization.
        /// </summary>
        private class ComponentFlavour
        {
            public IApplicationComponent Component { get; }
            public string Target { get; }
            public string Name { get; }
            public ApplicationComponentSource Source { get; }
            /// <summary>
            /// Created for every component, whether or not it has background work.
            /// </summary>
            public CancellationTokenSource CancellationTokenSource { get; } = new();

            public ComponentFlavour(IApplicationComponent component, string target, ApplicationComponentSource source, string name)
            {
                this.Component = component;
                this.Target = target;
                this.Source = source;
                this.Name = name;
            }
        }

        /// <summary>
        /// Selects whether delayed work is started on a background task now or returned to the
        /// caller.
        /// </summary>
        private enum DelayedExecutionMode
        {
            ExecuteNow,
            Delay
        }
    }
}

/*
 * Inlines synchronously invoked sub-workflows into a parent workflow definition and caches the
 * merged result per root version id. MergeWorkflow goes through a concurrent cache whose update
 * path checks each recorded source definition against the version server before reusing an entry.
 * Definitions are gathered recursively into a dictionary keyed by version id and serialized to
 * XML. Each invoke activity is then replaced, depth-first, by an ExtendedWorkflowActivity built
 * from the deserialized sub-workflow. The sub-workflow's start and end activities become input and
 * output mapping activities, and exception ports are wired to its exception exit when an enclosing
 * level handles exceptions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MappingsMechanismBLL.Mappings;
using RentaRel.BusinessPlatform.Workflow.Activities;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.VersionServer;
using RentaRel.WorkflowStateMachine.Definition;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities
{
    public partial class WorkflowMergeService : IWorkflowMergeService
    {
        /// <summary>
        /// Cache of merge results keyed by the root workflow's version id.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, WorkflowMergeResult> m_defintions = new ConcurrentDictionary<Guid, WorkflowMergeResult>();

        private readonly IWorkflowDefinitionSerializer m_definitionSerializer;

        private readonly IVersionServerContent m_versionService;

        /// <summary>
        /// Name given to each InputMappingActivity that stands in for an inlined sub-workflow's
        /// start activity.
        /// </summary>
        private const string BeginScopeMappings = "BeginScopeMappings";

        /// <summary>
        /// Name given to each OutputMappingActivity that stands in for an inlined sub-workflow's
        /// end activity.
        /// </summary>
        private const string EndScopeMappings = "EndScopeMappings";

        public WorkflowMergeService(IWorkflowDefinitionSerializer a_definitionSerializer, IVersionServerContent a_versionServer)
        {
            m_definitionSerializer = a_definitionSerializer;
            m_versionService = a_versionServer;
        }
        public (string Xml, Lazy<WorkflowDefinition> Definition) MergeWorkflow(Guid a_versionId)
        {
            // The add factory runs for an unseen id and the update factory for a cached one, so a
            // cached entry is revalidated on every call. As usual for ConcurrentDictionary, a
            // factory may run more than once under contention, and only one result is stored.
            var merge = m_defintions.AddOrUpdate(a_versionId, GetMergedDefinition, GetMergedDefinition);
            return (merge.Xml, merge.Definition);
        }

        /// <summary>
        /// Reuses the cached result only if every recorded source definition still matches the
        /// version server's current valid content. The first mismatch falls back to the
        /// single-argument overload. With an empty OriginalDefinitions the existing result is
        /// always returned.
        /// </summary>
        private WorkflowMergeResult GetMergedDefinition(Guid a_versionId, WorkflowMergeResult a_existing)
        {
            foreach (var kvPair in a_existing.OriginalDefinitions)
            {
                var definitionVersion = m_versionService.GetValidContent<WorkflowDefinition>(kvPair.Key);
                if (kvPair.Value != definitionVersion)
                {
                    return GetMergedDefinition(a_versionId);
                }
            }

            return a_existing;
        }

        private WorkflowDefinition FillDefinitionsRecursively(Guid a_versionId,
            IDictionary<Guid, WorkflowDefinition> a_definitions, ref bool a_subWorkflowSynchronousActivityFound)
        {
            // A version id already present means it was visited, so the call stops here. This also
            // ends recursion when workflows invoke each other in a cycle. The null return is
            // ignored by the recursive caller.
            if (a_definitions.ContainsKey(a_versionId))
            {
                return null;
            }

            var definition = m_versionService.GetValidContent<WorkflowDefinition>(a_versionId);
            a_definitions.Add(a_versionId, definition);

            // The cast throws if the fetched definition is not a CompositeActivity. Invokes nested
            // inside composite activities are found as well, and each referenced sub-workflow is
            // loaded in turn.
            foreach (var activity in FindSubWorkflowSynchronousActivity(((CompositeActivity) definition).Activities))
            {
                // Set for any invoke found at any depth, including invokes whose target was
                // already loaded.
                a_subWorkflowSynchronousActivityFound = true;
                var versionId = activity.WorkflowVersionId.GetValue(null);
                FillDefinitionsRecursively(versionId.Id, a_definitions, ref a_subWorkflowSynchronousActivityFound);
            }

            return definition;
        }

        private string MergeWorkflowInternal(Guid a_versionId, IDictionary<Guid, WorkflowDefinition> a_definitions)
        {
            // Every definition is serialized once so that each replacement can deserialize its own
            // object graph. Edits therefore never touch the definition objects held in the
            // dictionary. Both this lookup and later ones throw KeyNotFoundException if an id was
            // never loaded.
            var xmlStrings = a_definitions.ToDictionary(e => e.Key, e => m_definitionSerializer.Serialize(e.Value));
            var parentWorkflow = m_definitionSerializer.Deserialize(xmlStrings[a_versionId]);

            // ToArray takes a snapshot, because each replacement removes the invoke from the
            // collections being searched.
            foreach (var activity in FindSubWorkflowSynchronousActivity(((CompositeActivity) parentWorkflow).Activities).ToArray())
            {
                ReplaceActivityWithWorkflow(parentWorkflow, activity, null, false, xmlStrings);
            }

            return m_definitionSerializer.Serialize(parentWorkflow);
        }

        /// <summary>
        /// Searches depth-first and lazily. An invoke activity is yielded without being searched
        /// itself, while any other composite activity is descended into. For example, a sequence
        /// holding an invoke and a composite that holds another invoke yields both, in that order.
        /// </summary>
        private static IEnumerable<InvokeSubWorkflowSynchronousActivity> FindSubWorkflowSynchronousActivity(IEnumerable<Activity> a_activities)
        {
            foreach (var activity in a_activities)
            {
                if (activity is InvokeSubWorkflowSynchronousActivity subWorkflow)
                {
                    yield return subWorkflow;
                }
                else if(activity is CompositeActivity compositeActivity)
                {
                    foreach (var subWorkflowsInCompActivity in FindSubWorkflowSynchronousActivity(compositeActivity.Activities))
                    {
                        yield return subWorkflowsInCompActivity;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces one invoke activity inside a_parentWorkflow with an ExtendedWorkflowActivity.
        /// Routes are rewired, nested invokes are expanded recursively, the sub-workflow's content
        /// is moved in, and its start and end activities are turned into mapping activities.
        /// a_hasOwnerExceptionHandling carries down whether any enclosing level routes the
        /// exception port.
        /// </summary>
        private void ReplaceActivityWithWorkflow(
            WorkflowDefinition a_parentWorkflow,
            InvokeSubWorkflowSynchronousActivity a_subWorkflowInvokeActivity, CompositeActivity a_owner,
            bool a_hasOwnerExceptionHandling,
            IDictionary<Guid, string> a_definitions)
        {
            var activityFactory = new ActivityFactory();

            var versionId = a_subWorkflowInvokeActivity.WorkflowVersionId.GetValue(null);
            // Deserializing from XML means two invokes of the same version id each get their own
            // copy of the sub-workflow.
            var subWorkflowDefinition = m_definitionSerializer.Deserialize(a_definitions[versionId.Id]);

            // An invoke nested inside a composite activity is replaced within that composite.
            var nestedOwner = FindContainer(a_parentWorkflow.Activities, a_subWorkflowInvokeActivity);
            // Routes and activity lists are edited on the composite that directly holds the
            // invoke, or on the workflow itself when the invoke is at top level.
            var container = nestedOwner ?? a_parentWorkflow;

            var subWorkflow = new ExtendedWorkflowActivity(a_subWorkflowInvokeActivity.Name, subWorkflowDefinition.Name)
            {
                Owner = nestedOwner ?? a_owner ?? a_parentWorkflow,
                DisplayName = a_subWorkflowInvokeActivity.DisplayName
            };

            CopyGeometry(a_subWorkflowInvokeActivity, subWorkflow);

            if (subWorkflowDefinition is ExtendedWorkflowDefinition extendedWorkflowDefinition)
            {
                subWorkflow.PreviewForm = extendedWorkflowDefinition.PreviewForm;
            }

            // Incoming routes to the invoke are redirected to the replacement. Outgoing routes
            // from its output and exception ports are moved in the two loops below. Each query is
            // snapshotted with ToArray before its routes are changed.
            foreach (var route in container.Routes.Where(route => route.To == a_subWorkflowInvokeActivity.InputPort).ToArray())
            {
                route.To = subWorkflow.InputPort;
            }

            foreach (var route in container.Routes.Where(route => route.From == a_subWorkflowInvokeActivity.OutputPort).ToArray())
            {
                route.From = subWorkflow.OutputPort;
            }

            foreach (var route in container.Routes.Where(route => route.From == a_subWorkflowInvokeActivity.ExceptionPort).ToArray())
            {
                route.From = subWorkflow.ExceptionPort;
            }

            container.Activities.Remove(a_subWorkflowInvokeActivity);
            container.Activities.Add(subWorkflow);

            // Example: an exception route on this invoke, or on any invoke that encloses it, makes
            // this true for this level and every level inlined beneath it.
            var hasParentExceptionHandling = a_hasOwnerExceptionHandling || container.Routes.Any(route => route.From == subWorkflow.ExceptionPort);

            // Nested invokes are expanded before the sub-workflow's activities and routes are
            // moved below, so the moved content already holds their replacements. Here subWorkflow
            // is passed as the owner.
            foreach (var activity in FindSubWorkflowSynchronousActivity(subWorkflowDefinition.Activities).ToArray())
            {
                ReplaceActivityWithWorkflow(subWorkflowDefinition, activity, subWorkflow, hasParentExceptionHandling, a_definitions);
            }

            foreach (var variableDefinition in subWorkflowDefinition.Variables)
            {
                subWorkflow.Variables.Add(variableDefinition);
            }

            var startActivities = subWorkflowDefinition.Activities.OfType<StartActivity>().ToArray();

            var endActivities = subWorkflowDefinition.Activities.OfType<EndActivity>().ToArray();

            // Except is evaluated lazily, when the foreach below enumerates it, which is before
            // the start and end activities are removed. Only top-level start and end activities
            // are excluded.
            var activitiesToMove = subWorkflowDefinition.Activities.Except(startActivities).Except(endActivities);

            foreach (var compActivity in activitiesToMove)
            {
                subWorkflow.Activities.Add(compActivity);
            }

            // The same Route objects are shared with subWorkflowDefinition.Routes. The edits the
            // loops below make to route.From and route.To through that collection therefore also
            // show up in subWorkflow.Routes.
            foreach (var route in subWorkflowDefinition.Routes)
            {
                subWorkflow.Routes.Add(route);
            }

            foreach (var activity in startActivities)
            {
                // Each start activity gives way to an input mapping activity that keeps its
                // geometry and ExecuteAction. It receives the invoke's input mappings only when
                // HasValue reports some.
                var newActivity = activityFactory.Create<InputMappingActivity>(BeginScopeMappings);

                CopyGeometry(activity, newActivity);

                newActivity.ExecuteAction = activity.ExecuteAction;

                if (a_subWorkflowInvokeActivity.InputMappings.HasValue())
                {
                    newActivity.Mappings.AddRange(a_subWorkflowInvokeActivity.InputMappings);
                    newActivity.SubmitChanges = a_subWorkflowInvokeActivity.SubmitInputChanges;
                }
                
                foreach (var route in subWorkflowDefinition.Routes.Where(route => route.From == activity.OutputPort).ToArray())
                {
                    route.From = newActivity.OutputPort;
                }
                
                subWorkflowDefinition.Activities.Remove(activity);

                // Each mapping activity goes to the front, and its entry route goes to index 0,
                // with any exception route at index 1. With two start activities, the second ends
                // up ahead of the first.
                subWorkflow.Activities.Insert(0, newActivity);
                subWorkflow.Routes.Insert(0, new Route(subWorkflow.InternalEntryPort, newActivity.InputPort));

                if (hasParentExceptionHandling)
                {
                    subWorkflow.Routes.Insert(1, new Route(newActivity.ExceptionPort, subWorkflow.InternalExceptionExitPort));
                }
            }

            foreach (var activity in endActivities)
            {
                // End activities are treated the same way but are appended. The routes that led
                // into them now lead into the output mapping activity, and its output is routed to
                // InternalExitPort.
                var newActivity = activityFactory.Create<OutputMappingActivity>(EndScopeMappings);

                CopyGeometry(activity, newActivity);

                newActivity.ExecuteAction = activity.ExecuteAction;

                if (a_subWorkflowInvokeActivity.OutputMappings.HasValue())
                {
                    newActivity.Mappings.AddRange(a_subWorkflowInvokeActivity.OutputMappings);
                    newActivity.SubmitChanges = a_subWorkflowInvokeActivity.SubmitOutputChanges;
                }

                foreach (var route in subWorkflowDefinition.Routes.Where(route => route.To == activity.InputPort).ToArray())
                {
                    route.To = newActivity.InputPort;
                }

                subWorkflowDefinition.Activities.Remove(activity);

                subWorkflow.Activities.Add(newActivity);
                subWorkflow.Routes.Add(new Route(newActivity.OutputPort, subWorkflow.InternalExitPort));

                if (hasParentExceptionHandling)
                {
                    subWorkflow.Routes.Add(new Route(newActivity.ExceptionPort, subWorkflow.InternalExceptionExitPort));
                }
            }

            if (hasParentExceptionHandling)
            {
                // These are exception ports of the inlined activities that no route leaves yet,
                // with duplicates removed by Except. Example: if A, B and C each have one
                // exception port and B's is already routed, only A and C get a new route to
                // InternalExceptionExitPort.
                var ports = subWorkflow.Activities.SelectMany(activity =>
                    activity.ExceptionPorts()).Except(
                    subWorkflow.Routes.Select(route => route.From)).ToArray();

                foreach (var port in ports)
                {
                    subWorkflow.Routes.Add(new Route(port, subWorkflow.InternalExceptionExitPort));
                }
            }
        }

        /// <summary>
        /// Returns the nested composite that directly holds the activity, or null if it is not nested.
        /// </summary>
        private static CompositeActivity FindContainer(IEnumerable<Activity> a_activities, Activity a_activity)
        {
            // Direct children of each composite are checked before its descendants, and the first
            // match in depth-first order is returned. An activity that sits directly in
            // a_activities is not inside any of these composites, so the result is null.
            foreach (var composite in a_activities.OfType<CompositeActivity>())
            {
                if (composite.Activities.Contains(a_activity))
                {
                    return composite;
                }

                var found = FindContainer(composite.Activities, a_activity);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Copies position and size, and does nothing if either activity is null.
        /// </summary>
        private void CopyGeometry(Activity a_source, Activity a_target)
        {
            if (a_source != null && a_target != null)
            {
                a_target.Position = a_source.Position;
                a_target.Size = a_source.Size;
            }
        }

        /// <summary>
        /// Keeps the source definitions a cached merge was built from, so staleness can be
        /// detected, together with the merged XML.
        /// </summary>
        private struct WorkflowMergeResult
        {
            public IDictionary<Guid, WorkflowDefinition> OriginalDefinitions;

            public string Xml;

            public Lazy<WorkflowDefinition> Definition;

            public WorkflowMergeResult(IDictionary<Guid, WorkflowDefinition> a_originalDefinitions, string a_xml, Func<string, WorkflowDefinition> a_definitionGetter)
            {
                OriginalDefinitions = a_originalDefinitions;
                Xml = a_xml;
                // The merged XML is turned into a WorkflowDefinition only on first access of
                // Value. Copies of this struct share the same Lazy instance, so that conversion
                // runs at most once.
                Definition =
                    new Lazy<WorkflowDefinition>(() =>
                    {
                        return a_definitionGetter(a_xml);
                    });
            }
        }
    }
}

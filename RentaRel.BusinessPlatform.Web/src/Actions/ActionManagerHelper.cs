using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Core;
using RentaRel.Framework.Composition.ServiceLocation;

namespace RentaRel.BusinessPlatform.Web.Actions
{
    /// <summary>
    /// Maps action data to the action of this project that runs it: the action class deriving from
    /// BaseWebAction&lt;TData, TContext&gt; for the data's type (exported under that base).
    /// </summary>
    [ApplicationServiceExport]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IActionManagerHelper))]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IActionManager))]
    public class ActionManagerHelper : IActionManagerHelper, IActionManager
    {
        private static readonly ConcurrentDictionary<Type, Type> ActionTypes = new ConcurrentDictionary<Type, Type>();

        private static Type DataTypeOf(Type a_actionType)
        {
            for (var type = a_actionType; type != null; type = type.BaseType)
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(BaseWebAction<,>))
                    return type.GetGenericArguments()[0];
            return null;
        }

        private static IEnumerable<Type> TypesOf(Assembly a_assembly)
        {
            try { return a_assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(a_type => a_type != null); }
        }

        private static IAction Create(ActionData a_data)
        {
            var actionType = ActionTypes.GetOrAdd(a_data.GetType(), a_dataType => AppDomain.CurrentDomain.GetAssemblies()
                .Where(a_assembly => !a_assembly.IsDynamic).SelectMany(TypesOf)
                .Single(a_type => !a_type.IsAbstract && !a_type.ContainsGenericParameters && DataTypeOf(a_type) == a_dataType));
            // Built by the container: the workflow actions take their services in their constructors.
            var action = (IAction)RentaRel.Framework.ObjectBuilder.GetInstance(actionType);
            action.Data = a_data;
            return action;
        }

        /// <summary>
        /// The selection a list action asks for; none for actions not run on list elements.
        /// </summary>
        private static string SelectionModeOf(ActionData a_data)
        {
            var action = Create(a_data);
            return action.GetType().GetProperty("SupportedSelectionMode")?.GetValue(action)?.ToString();
        }

        public bool IsActionSelectionIndependent(ActionData a_data)
        {
            var mode = SelectionModeOf(a_data);
            return mode == null || mode == "SelectionIndependent";
        }

        public bool IsActionMultiple(ActionData a_data) => SelectionModeOf(a_data) == "Multiple";

        public bool IsActionSingle(ActionData a_data) => SelectionModeOf(a_data) == "Single";

        public List<IVisitor> GetVisitors(ActionData a_data) => ((IVisitorProvider)Create(a_data)).GetVisitors();

        public object PrepareAction(ActionData a_data, DynamicContext a_context)
        {
            var action = Create(a_data);
            action.GetType().GetProperty("Context").SetValue(action, a_context);
            return action;
        }

        /// <summary>
        /// Runs the action of the data in the context, as an action handler does (a list's action panel postback).
        /// </summary>
        public void Execute(ActionData a_data, DynamicContext a_context) => ((IAction)PrepareAction(a_data, a_context)).Execute();
    }
}

/*
 * Web-specific DynamicContext that holds the sender, current page, navigation control, user,
 * reload kind and sender id of an action. Property accessors are prepared once from
 * WebExecutionContext and looked up by name through the indexer. AvailableServices offers the page
 * and the navigation control.
 */
using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation.PageNavigation;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.Framework;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using System.Web.UI;

namespace RentaRel.BusinessPlatform.Common.Web.ExecutionContext
{
    public class WebExecutionContext : DynamicContext
    {
        public object Sender { get; set; }

        public ICBaseControl NavigationControl { get; set; }

        public Page CurrentPage { get; set; }

        /// <summary>
        /// Built once in the static initializer and shared by all instances, subclasses included.
        /// </summary>
        private static readonly IDictionary<string, Func<object, object>> Accessors = PrepareAccessors<WebExecutionContext>();

        public WebExecutionContext(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        /// <summary>
        /// Falls back to the service locator currently held by ObjectBuilder.
        /// </summary>
        public WebExecutionContext()
            : this(ObjectBuilder.CurrentServiceLocator)
        {
        }

        protected override Func<object, object> this[string propertyName]
        {
            // An unknown property name makes the dictionary lookup throw KeyNotFoundException.
            get { return Accessors[propertyName]; }
        }

        public override IEnumerable<object> AvailableServices()
        {
            // Yields only the services that are not null, page first.
            if (CurrentPage != null)
                yield return CurrentPage;
            if (NavigationControl != null)
                yield return NavigationControl;
        }

        public IUserInfo CurrentUser
        {
            get;
            set;
        }

        public ReloadKinds ReloadKind
        {
            get;
            set;
        }

        public string SenderUniqueId
        {
            get;
            set;
        }
    }
}

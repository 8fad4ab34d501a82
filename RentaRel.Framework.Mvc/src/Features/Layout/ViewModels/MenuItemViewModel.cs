/*
 * Tree node for a navigation menu. It holds display text, optional action and controller targets
 * with route values, required roles, HTML attributes, an icon class and child items. Fluent
 * methods change the node and return it cast to the caller's type T, so chains keep a derived
 * type. A filtering copy constructor rebuilds the tree, keeping only the children that pass a
 * predicate, and GetUrl turns the target into a link.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using System.Web.Routing;
using Kendo.Mvc.Extensions;
using RentaRel.Framework.Mvc.ViewModels;

namespace RentaRel.Framework.Mvc.Features.Layout.ViewModels
{
    public class MenuItemViewModel : ViewModel
    {
        protected readonly StringBuilder _text = new StringBuilder();
        protected readonly List<string> _roles = new List<string>();
        protected readonly List<MenuItemViewModel> _items = new List<MenuItemViewModel>();

        public RouteValueDictionary Routes { get; } = new RouteValueDictionary();

        public IDictionary<string, object> HtmlAttributes { get; } = new Dictionary<string, object>();

        public MenuItemViewModel(string text, string action, string controller, RouteValueDictionary routes) : this(text, action, controller)
        {
            Routes.Merge(routes);
        }

        public MenuItemViewModel(string text, string action, string controller) : this(text)
        {
            Action = action;
            Controller = controller;
        }

        public MenuItemViewModel(string text)
        {
            _text.Append(text);
            AuthenticationRequired = true;
        }

        /// <summary>
        /// Copies a node recursively: each child of other that passes where is itself copied with
        /// the same filter, so a rejected child drops its whole subtree. The root, other, is copied
        /// whether or not it passes the filter.
        /// </summary>
        public MenuItemViewModel(MenuItemViewModel other, System.Func<MenuItemViewModel, bool> where)
        {
            Action = other.Action;
            Controller = other.Controller;
            AuthenticationRequired = other.AuthenticationRequired;
            IsDesktopOnly = other.IsDesktopOnly;
            SpriteCssClasses = other.SpriteCssClasses;

            _text.Append(other.Text);
            Routes.Merge(other.Routes);
            _roles.AddRange(other.Roles);
            HtmlAttributes.Merge(other.HtmlAttributes);

            _items.AddRange(other.Items<MenuItemViewModel>().Where(where).Select(i => new MenuItemViewModel(i, where)));
        }

        /// <summary>
        /// The cast to T throws InvalidCastException when this node is not a T; for example,
        /// calling Items&lt;Derived&gt; on a plain MenuItemViewModel fails.
        /// </summary>
        public T Items<T>(params T[] itemsToAdd) where T : MenuItemViewModel
        {
            _items.AddRange(itemsToAdd);
            return (T) this;
        }

        public T Items<T>(IEnumerable<T> itemsToAdd) where T : MenuItemViewModel
        {
            _items.AddRange(itemsToAdd);
            return (T) this;
        }

        public void RemoveItem<T>(T menuItemViewModel) where T : MenuItemViewModel
        {
            _items.Remove(menuItemViewModel);
        }

        public T RequiredRoles<T>(params string[] rolesToAdd) where T : MenuItemViewModel
        {
            _roles.AddRange(rolesToAdd);
            return (T) this;
        }

        public T RequiredRoles<T>(IEnumerable<string> rolesToAdd) where T : MenuItemViewModel
        {
            _roles.AddRange(rolesToAdd);
            return (T) this;
        }

        public T DesktopOnly<T>() where T : MenuItemViewModel
        {
            IsDesktopOnly = true;
            return (T) this;
        }

        public T NoSelectionSave<T>() where T : MenuItemViewModel
        {
            // Dictionary.Add throws ArgumentException if this is called twice on one node, because
            // the key already exists.
            HtmlAttributes.Add("data-no-selection", true);
            return (T)this;
        }

        public T Icon<T>(string icon) where T : MenuItemViewModel
        {
            SpriteCssClasses = icon;
            return (T)this;
        }

        public string Text => _text.ToString();
        public string Action { get; set; }
        public string Controller { get; set; }
        public bool AuthenticationRequired { get; set; }
        public string SpriteCssClasses { get; protected set; }
        public bool IsDesktopOnly { get; protected set; }

        /// <summary>
        /// Cast throws when a child is not a T. The result is a new list, so callers cannot change
        /// the children through it.
        /// </summary>
        public IEnumerable<T> Items<T>() where T : MenuItemViewModel
        {
            return _items.Cast<T>().ToList();
        }

        public IEnumerable<MenuItemViewModel> MenuItemsViewModel => _items;

        public IEnumerable<string> Roles => _roles;

        public string GetUrl(UrlHelper urlHelper)
        {
            // Produces a URL only when both Action and Controller are non-empty; text-only nodes
            // yield null.
            return !string.IsNullOrEmpty(Action) && !string.IsNullOrEmpty(Controller) ? urlHelper.Action(Action, Controller, Routes) : null;
        }
    }
}

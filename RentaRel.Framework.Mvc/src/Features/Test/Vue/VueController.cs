/*
 * Builds a fixed sample menu and renders it. There are two top-level items, both targeting
 * AuthenticationTest's UserInfo action: one has two text-only children, the other has fourteen
 * children, and the first of those fourteen has two children of its own.
 */
using RentaRel.Framework.Mvc.Features.Layout.ViewModels; 
using System.Collections.Generic;
using System.Web.Mvc;
using RentaRel.Framework.Mvc.Filters.Attributes;

namespace RentaRel.Framework.Mvc.Features.Test.Vue
{
    public class VueController : MvcController
    {
        [HttpGet, Authorize]
        public ActionResult Menu()
        {
            // Items is called without a type argument, so T is inferred as MenuItemViewModel from
            // the array; the cast back is always valid here and returns the node itself.
            var item12 = new MenuItemViewModel("Test21").Items(new[]
                                                        {
                                                            new MenuItemViewModel("Child1"),
                                                            new MenuItemViewModel("Child2")
                                                        });
            // Built with an action and a controller, so GetUrl yields a link; its children have
            // text only and yield null.
            var item11 = new MenuItemViewModel("Test1", "UserInfo", "AuthenticationTest")
                                                        .Items(new[]
                                                        {
                                                            new MenuItemViewModel("Test11"),
                                                            new MenuItemViewModel("Test12")
                                                        });
            // The repeated "Test22" labels are separate node instances, and the list keeps all of
            // them in order.
            var item1 = new MenuItemViewModel("Test2", "UserInfo", "AuthenticationTest")
                                                        .Items(new[]
                                                        {
                                                            item12,
                                                            new MenuItemViewModel("Test22"),
                                                            new MenuItemViewModel("Test22"),
                                                            new MenuItemViewModel("Test22"),
                                                            new MenuItemViewModel("Test23"),
                                                            new MenuItemViewModel("Test22"),
                                                            new MenuItemViewModel("Test24"),
                                                            new MenuItemViewModel("Test22"),
                                                            new MenuItemViewModel("Test25"),
                                                            new MenuItemViewModel("Test22"),
                                                            new MenuItemViewModel("Test26"),
                                                            new MenuItemViewModel("Test22"),
                                                            new MenuItemViewModel("Test27"),
                                                            new MenuItemViewModel("Test22") 
                                                        });

            // Only item11 and item1 are top level; item12 is reachable only as item1's first
            // child.
            var viewModel = new MenuViewModel(new List<MenuItemViewModel> { item11, item1 });

            return View(viewModel);
        }
    }
}

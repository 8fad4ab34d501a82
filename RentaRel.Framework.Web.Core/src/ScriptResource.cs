using System.Web;

[assembly: System.Web.UI.WebResource("RentaRel.Framework.Web.Core.Navigation.PageNavigator.ScriptsAssemblies.Nav.js", "text/js")]

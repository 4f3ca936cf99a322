/*
 * Starts the site: maps the default route, wires how the two controllers are built, and makes sure
 * the database exists before the first request.
 */
using System.Web.Mvc;
using System.Web.Routing;
using MvcApplication1.Controllers;
using MvcApplication1.Models;

namespace MvcApplication1
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
                new { controller = "home", action = "Index", id = UrlParameter.Optional });
            // Each resolution builds new controller and data-class instances. Returning null for
            // any other type lets MVC create that controller itself, and the second function
            // reports no multiple registrations.
            DependencyResolver.SetResolver(
                t => t == typeof(ItemsController) ? new ItemsController(new itemImplementation())
                   : t == typeof(accountController) ? (object)new accountController(new accountImplementation())
                   : null,
                t => new object[0]);
            // EnsureCreated builds the schema and seed rows only when the database is missing.
            new Database1Entities().Database.EnsureCreated();
        }
    }
}

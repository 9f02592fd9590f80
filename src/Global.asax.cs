using System;
using System.Data.Entity;
using System.Security.Claims;
using System.Threading;
using System.Web;
using System.Web.Helpers;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Security;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using ZenmeTix.Models;

namespace ZenmeTix
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            // složka s databází, jinak App_Data
            var dataDirectory = Environment.GetEnvironmentVariable("ZENMETIX_DATA");
            if (!string.IsNullOrEmpty(dataDirectory))
                AppDomain.CurrentDomain.SetData("DataDirectory", dataDirectory);

            // první přístup k databázi ji vytvoří a doplní migrace a výchozí data
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<ApplicationDbContext, Migrations.Configuration>());

            // token formulářů se váže na ID přihlášeného uživatele
            AntiForgeryConfig.UniqueClaimTypeIdentifier = ClaimTypes.NameIdentifier;

            // The root URL goes to Games/Index, and id may be omitted.
            RouteTable.Routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            RouteTable.Routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Games", action = "Index", id = UrlParameter.Optional }
            );
        }

        protected void Application_PostAuthenticateRequest()
        {
            // přihlášený uživatel (ID v cookie formulářového přihlášení) dostane identitu s ID, jménem a rolemi
            if (!(User?.Identity is FormsIdentity) || !User.Identity.IsAuthenticated)
                return;

            // This context lives only for building the identity and is disposed before the
            // controller runs.
            using (var context = new ApplicationDbContext())
            {
                var manager = new UserManager<ApplicationUser>(new UserStore<ApplicationUser>(context));
                // The forms cookie's name holds the user ID, so the lookup is by id. An id no
                // longer in the database leaves the plain forms identity, without roles.
                var user = manager.FindById(User.Identity.Name);
                if (user != null)
                    Context.User = Thread.CurrentPrincipal = new ClaimsPrincipal(user.GenerateUserIdentityAsync(manager).Result);
            }
        }

        protected void Application_Error()
        {
            // chyby do výstupu serveru, uživatel dostane stránku Error/InternalError
            Console.Error.WriteLine(Server.GetLastError());
        }
    }
}

/*
 * Seeds lookup data and an administrator account after migrations run. Each name list adds only
 * the names that have no row yet, so repeated runs add just the missing ones. The lookup rows are
 * saved before the account is handled. The account is created only when no user with the
 * configured name exists, and it is then placed in every role.
 */
namespace ZenmeTix.Migrations
{
    using System.Configuration;
    using System.Linq;
    using Microsoft.AspNet.Identity;
    using Microsoft.AspNet.Identity.EntityFramework;
    using ZenmeTix.Models;

    internal sealed partial class Configuration
    {
        // role z [CustomAuthorize] a AdminUsersController
        private static readonly string[] RoleNames = { "Administrator", "Publisher", "SuperAdministrator" };

        // tagy, které hledá filtr her podle názvu
        private static readonly string[] GameTagNames = { "1st personovka", "3rd personovka", "Otevřený svět", "MMO", "Kinect", "PS Move", "Stereoskopické 3D" };

        /// <summary>
        /// The tests look up "PC", "Xbox One", "RPG" and "MMO" by these exact names, so renaming
        /// entries here changes what they find.
        /// </summary>
        private static readonly string[] PlatformNames = { "PC", "PlayStation 4", "Xbox One", "Wii U", "Nintendo 3DS" };
        private static readonly string[] GenreNames = { "Akční", "Adventura", "RPG", "Strategie", "Simulátor", "Sportovní", "Závodní" };
        private static readonly string[] AgeRestrictionNames = { "PEGI 3", "PEGI 7", "PEGI 12", "PEGI 16", "PEGI 18" };

        protected override void Seed(ApplicationDbContext context)
        {
            foreach (var name in RoleNames.Where(n => !context.Roles.Any(r => r.Name == n)))
                context.Roles.Add(new IdentityRole(name));
            foreach (var name in GameTagNames.Where(n => !context.GameTags.Any(t => t.Name == n)))
                context.GameTags.Add(new GameTag { Name = name });
            foreach (var name in PlatformNames.Where(n => !context.Platforms.Any(p => p.Name == n)))
                context.Platforms.Add(new Platform { Name = name });
            foreach (var name in GenreNames.Where(n => !context.Genres.Any(g => g.Name == n)))
                context.Genres.Add(new Genre { Name = name });
            foreach (var name in AgeRestrictionNames.Where(n => !context.AgeRestrictions.Any(a => a.Name == n)))
                context.AgeRestrictions.Add(new AgeRestriction { Name = name });
            // AddToRole below finds roles through database queries, which see only saved rows, so
            // the new roles have to be saved first.
            SaveChanges(context);

            // účet správce ve všech rolích, jméno a heslo z appSettings
            var manager = new UserManager<ApplicationUser>(new UserStore<ApplicationUser>(context));
            var adminName = ConfigurationManager.AppSettings["AdminUserName"];
            if (manager.FindByName(adminName) == null)
            {
                var admin = new ApplicationUser { UserName = adminName, RealName = adminName };
                var result = manager.Create(admin, ConfigurationManager.AppSettings["AdminPassword"]);
                // If Create fails, for example because the validators reject the configured
                // password, the seed stops with the Identity errors joined by spaces.
                if (!result.Succeeded)
                    throw new ConfigurationErrorsException("Účet správce nelze vytvořit: " + string.Join(" ", result.Errors));
                // Roles are added only when the account is first created, so an existing account
                // keeps whatever roles it already has.
                foreach (var role in RoleNames)
                    manager.AddToRole(admin.Id, role);
            }
        }
    }
}

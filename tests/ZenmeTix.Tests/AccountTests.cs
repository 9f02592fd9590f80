/*
 * Drives the account pages over HTTP against the shared test site: sign-in and sign-out of a
 * registered user, the messages the forms show, and the role checks on the admin pages. A link
 * whose text is the user name serves as the sign of being signed in. Redirect targets are read
 * from the Location header, so these clients do not follow redirects.
 */
using Xunit;

namespace ZenmeTix.Tests
{
    /// <summary>
    /// Tests in the "Site" collection share one SiteFixture and do not run in parallel with each
    /// other.
    /// </summary>
    [Collection("Site")]
    public class AccountTests
    {
        private readonly SiteFixture site;

        public AccountTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void RegisteredUserSignsInAndOut()
        {
            site.Register("registrovany").Dispose();
            // přihlášení formulářem z cizí stránky (bez tokenu) neprojde
            using (var forged = site.NewClient())
            {
                // This post carries no antiforgery token, so ValidateAntiForgeryToken rejects it
                // and no sign-in cookie is set.
                forged.PostAsync("/Account/Login", new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string> { { "UserName", "registrovany" }, { "Password", "heslo123" } })).Wait();
                Assert.DoesNotContain(">registrovany</a>", forged.Get("/Error/NotFound").Text());
            }
            using (var client = site.SignIn("registrovany", "heslo123"))
            {
                Assert.Contains(">registrovany</a>", client.Get("/Error/NotFound").Text());
                Assert.Equal(302, (int)client.Post("/Account/LogOff").StatusCode);
                Assert.DoesNotContain(">registrovany</a>", client.Get("/Error/NotFound").Text());
            }
        }

        [Fact]
        public void RegistrationAndSignInMistakesAreShown()
        {
            using (var client = site.NewClient())
            {
                Assert.Contains("Neplatn&#233; jm&#233;no nebo heslo.", client.Post("/Account/Login", "UserName", "admin", "Password", "spatne").Text());
                Assert.Contains("Hesla se neshoduj&#237;.", client.Post("/Account/Register", "UserName", "novy", "Email", "novy@example.cz", "Password", "heslo123", "ConfirmPassword", "heslo124").Text());
                // The admin account already holds this name, so Identity's Create fails and its
                // error is shown on the form.
                Assert.Contains("je již obsazen", client.Post("/Account/Register", "UserName", "admin", "Email", "a@example.cz", "Password", "heslo123", "ConfirmPassword", "heslo123").Text());
            }
        }

        [Fact]
        public void AdminPagesNeedTheirRoles()
        {
            // A visitor who is not signed in gets the base AuthorizeAttribute result, which forms
            // authentication turns into a redirect to the login page with the requested path as
            // ReturnUrl.
            using (var visitor = site.NewClient())
                Assert.Contains("/Account/Login?ReturnUrl=%2fAdminGames", visitor.Get("/AdminGames").Headers.Location.ToString());

            using (var user = site.Register("bezrole"))
            {
                Assert.EndsWith("/Error/AccessDenied", user.Get("/AdminGames").Headers.Location.ToString());
                Assert.EndsWith("/Error/AccessDenied", user.Get("/AdminUsers").Headers.Location.ToString());
            }

            using (var admin = site.Admin())
            {
                Assert.Equal(200, (int)admin.Get("/AdminGames").StatusCode);
                Assert.Equal(200, (int)admin.Get("/AdminUsers").StatusCode);
                // The admin has every seeded role, so authorization passes, and the missing
                // article 999 gives 404.
                Assert.Equal(404, (int)admin.Get("/AdminArticles/Publish/999").StatusCode);
            }

            // vydávání článků potřebuje vedle role Administrator i Publisher
            using (var editor = site.Register("redaktor"))
            {
                // The role is written straight into the table. Each request rebuilds the identity
                // from the database, so the signed-in client gets the role without signing in
                // again.
                site.Query("INSERT INTO AspNetUserRoles (UserId, RoleId) SELECT u.Id, r.Id FROM AspNetUsers u, AspNetRoles r WHERE u.UserName = 'redaktor' AND r.Name = 'Administrator'");
                Assert.Equal(200, (int)editor.Get("/AdminArticles").StatusCode);
                Assert.EndsWith("/Error/AccessDenied", editor.Get("/AdminArticles/Publish/999").Headers.Location.ToString());
            }
        }
    }
}

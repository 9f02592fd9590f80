/*
 * Requests the error pages anonymously and checks that each sends its real status code along with
 * its text. It also checks that an unknown route is redirected (302) to the not-found page rather
 * than answered there.
 */
using Xunit;

namespace ZenmeTix.Tests
{
    [Collection("Site")]
    public class ErrorPagesTests
    {
        private readonly SiteFixture site;

        public ErrorPagesTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void ErrorPagesAnswerWithTheirStatusAndText()
        {
            using (var client = site.NewClient())
            {
                var notFound = client.Get("/Error/NotFound");
                Assert.Equal(404, (int)notFound.StatusCode);
                Assert.Contains("Stránka nenalezena", notFound.Text());

                var unknown = client.Get("/Neexistuje/Nic");
                // NewClient does not follow redirects, so the 302 and its Location stay visible.
                Assert.Equal(302, (int)unknown.StatusCode);
                Assert.Contains("/Error/NotFound", unknown.Headers.Location.ToString());

                var denied = client.Get("/Error/AccessDenied");
                Assert.Equal(403, (int)denied.StatusCode);
                Assert.Contains("Přístup odepřen", denied.Text());
            }
        }
    }
}

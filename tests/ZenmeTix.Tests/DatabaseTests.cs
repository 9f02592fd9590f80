/*
 * Checks the migration and seeding the site performs on start. The first request proves a fresh
 * database came up, and queries then compare migration history, roles, admin role links and named
 * tags. A second site process over the same data directory must leave all the counted rows
 * unchanged. Another test reads seeded platforms and genres back from the games page.
 */
using Xunit;

namespace ZenmeTix.Tests
{
    [Collection("Site")]
    public class DatabaseTests
    {
        private readonly SiteFixture site;

        public DatabaseTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void FreshDatabaseIsMigratedAndSeeded()
        {
            using (var client = site.NewClient())
                Assert.Equal(200, (int)client.Get("/Games").StatusCode);

            Assert.Equal("201503271701195_Initial", site.Query("SELECT group_concat(MigrationId) FROM __MigrationHistory"));
            Assert.Equal("Administrator,Publisher,SuperAdministrator", site.Query("SELECT group_concat(Name) FROM (SELECT Name FROM AspNetRoles ORDER BY Name)"));
            Assert.Equal("3", site.Query("SELECT count(*) FROM AspNetUserRoles r JOIN AspNetUsers u ON u.Id = r.UserId WHERE u.UserName = 'admin'"));
            Assert.Equal("7", site.Query("SELECT count(*) FROM GameTags WHERE Name IN ('1st personovka','3rd personovka','Otevřený svět','MMO','Kinect','PS Move','Stereoskopické 3D')"));

            // druhý start nad stejnou databází nic nepřidá
            var counts = "SELECT (SELECT count(*) FROM AspNetRoles) || ',' || (SELECT count(*) FROM AspNetUsers WHERE UserName = 'admin') || ',' || (SELECT count(*) FROM GameTags) || ',' || (SELECT count(*) FROM Platforms) || ',' || (SELECT count(*) FROM Genres) || ',' || (SELECT count(*) FROM __MigrationHistory)";
            // The counts are joined with || into one string, so a single scalar compares every
            // table before and after.
            var before = site.Query(counts);
            // Starts a second process on a free port over the same DataDirectory. It is stopped in
            // finally so a failed assert cannot leave it running.
            var second = site.Start(out int port);
            try
            {
                using (var client = new System.Net.Http.HttpClient())
                    Assert.Equal(200, (int)client.GetAsync("http://127.0.0.1:" + port + "/Games").Result.StatusCode);
            }
            finally
            {
                SiteFixture.Stop(second);
            }
            Assert.Equal(before, site.Query(counts));
        }

        [Fact]
        public void GamesOfferSeededPlatformsAndGenres()
        {
            using (var client = site.NewClient())
            {
                var page = client.Get("/Games").Text();
                Assert.Contains("<option>PlayStation 4</option>", page);
                Assert.Contains("<option>Strategie</option>", page);
            }
        }
    }
}

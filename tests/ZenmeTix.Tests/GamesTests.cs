/*
 * Exercises the public game pages, rating, comments and ladders against games an admin client
 * creates through the admin forms. Game creates one shared company on first use and returns the
 * new game's id from the database. Users registered through the fixture then rate, comment and
 * follow, and anonymous clients from NewClient check what visitors see. Distinct years and "GT"
 * names keep these games apart from other tests' rows in the shared database.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace ZenmeTix.Tests
{
    [Collection("Site")]
    public class GamesTests
    {
        private readonly SiteFixture site;

        public GamesTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// URL-encoded query for the comments section, appended to a game URL.
        /// </summary>
        private const string Comments = "?section=Koment%C3%A1%C5%99e";

        private string Game(HttpClient admin, string name, string date, params string[] more)
        {
            var sql = "SELECT CompanyID FROM Companies WHERE Name = 'GT firma'";
            // Query returns "" when no row matches, so the company is created once per database
            // and reused by later calls and tests.
            if (site.Query(sql) == "")
                admin.PostFile("/AdminCompanies/Create", "file", "f.png", File.ReadAllBytes(Path.Combine(site.SiteDirectory, "Content/ImagesDB/Games/default.png")), "Name", "GT firma");
            var company = site.Query(sql);
            var fields = new[] { "Name", name, "NameCz", name, "PublisherID", company, "DeveloperID", company, "DatePublishing", date };
            // Extra field pairs in more go after the required ones; a 302 confirms the form was
            // accepted.
            Assert.Equal(302, (int)admin.Post("/AdminGames/Create", fields.Concat(more).ToArray()).StatusCode);
            return site.Query("SELECT GameID FROM Games WHERE Name = '" + name + "'");
        }

        [Fact]
        public void GameListFiltersAndItsPagerKeepsThem()
        {
            using (var admin = site.Admin())
            {
                for (int i = 10; i < 31; i++)
                    Game(admin, "GT filtr " + i, "1901-01-01", "Coop", i == 30 ? "true" : "false", "Singleplayer", "true");
                // Dated in another year, so the year filter must exclude it.
                Game(admin, "GT filtr 09", "1903-01-01");
                var page = admin.Get("/Games?YearFrom=1901&YearTo=1901").Text();
                Assert.Contains(">GT filtr 11</a>", page);
                // With 21 matching games, one must spill onto a second page; the test expects GT
                // filtr 10 to be that one. The pager link must also keep both year parameters.
                Assert.DoesNotContain(">GT filtr 10</a>", page);
                Assert.Contains("/?YearFrom=1901&amp;YearTo=1901&amp;page=2\">2</a>", page);
                Assert.Contains(">GT filtr 10</a>", admin.Get("/?YearFrom=1901&YearTo=1901&page=2").Text());

                page = admin.Get("/Games?YearFrom=1901&ShowMore=1&game_atributes=Coop&Sort=A+-%3E+Z").Text();
                Assert.Contains("value=\"Coop\" checked", page);
                Assert.Contains(">GT filtr 30</a>", page);
                // Only number 30 has Coop, so its neighbour 29 must be filtered out.
                Assert.DoesNotContain(">GT filtr 29</a>", page);

                // dva zaškrtnuté atributy: stránka 2 z pageru je drží oba
                page = admin.Get("/Games?ShowMore=1&game_atributes=Singleplayer&game_atributes=NotDLC&Sort=A+-%3E+Z").Text();
                // The page-2 link is read from the pager itself and HTML-decoded, turning &amp;
                // into & before it is requested.
                page = admin.Get(System.Net.WebUtility.HtmlDecode(Regex.Match(page, "href=\"([^\"]+page=2)\"").Groups[1].Value)).Text();
                // Exactly one game link remains on page 2, and it is number 30, with both
                // attributes still checked.
                Assert.Single(Regex.Matches(page, "/Games/Game/"));
                Assert.Contains(">GT filtr 30</a>", page);
                Assert.True(page.Contains("value=\"Singleplayer\" checked") && page.Contains("value=\"NotDLC\" checked"));
            }
        }

        [Fact]
        public void GamePageRatesCommentsAndPagesSections()
        {
            string id, future;
            using (var admin = site.Admin())
            {
                id = Game(admin, "GT hra", "2010-05-05");
                future = Game(admin, "GT budoucí", "2099-01-01");
                for (int i = 1; i <= 3; i++)
                    admin.Post("/AdminGames/ConnectVideo/" + id, "Title", "GT video " + i, "Link", "http://v.example/" + i);
            }
            var g = "/Games/Game/" + id;
            using (var anna = site.Register("gt_anna"))
            using (var bob = site.Register("gt_bob"))
            {
                // A plain visit to the game redirects to its comments section.
                Assert.Contains("section=Koment%C3%A1%C5%99e", anna.Get(g).Headers.Location.ToString());
                anna.Post("/Games/RateGame/" + id, "rate", "4", "comment", "GT super");
                var page = bob.Get(g + Comments).Text();
                var thumb = "/Games/AddThumbuperToRating/" + site.Query("SELECT RatingID FROM Ratings WHERE Commentary = 'GT super'");
                Assert.Contains(thumb, page);
                Assert.Equal(200, (int)bob.Post(thumb).StatusCode);
                // A second thumbs-up on the same rating by the same user is answered with 404.
                Assert.Equal(404, (int)bob.Post(thumb).StatusCode);
                Assert.Contains("palců nahoru: 1", site.NewClient().Get(g + Comments).Text());

                bob.Post("/Games/RateGame/" + id, "rate", "2", "comment", "");
                // An empty comment leaves only a rating, so no delete-comment link is offered.
                Assert.DoesNotContain("Smazat komentář", bob.Get(g + Comments).Text());
                Assert.Contains("Vaše hodnocení: 2/5", bob.Get(g + "?section=Videa").Text());
                bob.Post("/Games/DeleteRate/" + id);
                page = site.NewClient().Get(g + "?section=Videa").Text();
                // After bob's rating is deleted, only anna's 4 out of 5 remains, shown as 80 %.
                Assert.Contains("Hodnocení: 80 %", page);
                Assert.Contains("GT video 3", page);
                // Three videos need two pages: video 3 is on the first page, video 1 on the
                // second, and the pager links keep the Videa section.
                Assert.DoesNotContain("GT video 1", page);
                Assert.Contains("section=Videa", page.Substring(page.IndexOf("class=\"pager\"")));
                Assert.Contains("GT video 1", anna.Get(g + "?section=Videa&page=2").Text());

                anna.Post("/Games/DeleteComment/" + id);
                Assert.Contains("Zatím žádné komentáře.", anna.Get(g + Comments).Text());
                // The future-dated game refuses comments until its release.
                Assert.Contains("Hru lze komentovat až po vydání.", anna.Get("/Games/Game/" + future + Comments).Text());
                Assert.Equal(404, (int)anna.Get("/Games/Game/99999").StatusCode);

                // článek naplánovaný do budoucna hra ještě neukazuje
                using (var admin = site.Admin())
                {
                    admin.PostFile("/AdminArticles/Create", "file", "a.png", File.ReadAllBytes(Path.Combine(site.SiteDirectory, "Content/ImagesDB/Games/default.png")), "Title", "GT budouci clanek", "Annotation", "A", "Body", "B");
                    var article = site.Query("SELECT ArticleID FROM Articles WHERE Title = 'GT budouci clanek'");
                    admin.Post("/AdminArticles/Publish/" + article, "datetime", "2099-01-01");
                    admin.Post("/AdminArticles/ConnectGame/" + article, "gameID", id);
                }
                // The article is connected to the game but published for a far later date, so the
                // game's articles section must not list it yet.
                Assert.DoesNotContain("GT budouci clanek", anna.Get(g + "?section=%C4%8Cl%C3%A1nky").Text());
            }
        }

        [Fact]
        public void LaddersRankRatedGamesAndUsers()
        {
            string good, bad;
            using (var admin = site.Admin())
            {
                good = Game(admin, "GT dobrá", "1902-01-01");
                bad = Game(admin, "GT slabá", "1902-01-01");
                Game(admin, "GT bez hodnocení", "1902-01-01");
            }
            using (var eva = site.Register("gt_eva"))
            using (var ota = site.Register("gt_ota"))
            {
                eva.Post("/Games/RateGame/" + bad, "rate", "1");
                eva.Post("/Games/RateGame/" + good, "rate", "5");
                var page = eva.Get("/Ladders?YearFrom=1902&YearTo=1902").Text();
                Assert.Contains("Hodnocených her: 2", page);
                // Rated 5 and 1, the good game must appear above the weak one, and the unrated
                // game must be absent.
                Assert.True(page.IndexOf("GT dobr") < page.IndexOf("GT slab"));
                Assert.DoesNotContain("GT bez", page);

                // DeFriend toggles following; here ota starts following eva.
                ota.Post("/Users/DeFriend/" + site.Query("SELECT Id FROM AspNetUsers WHERE UserName = 'gt_eva'"));
                page = ota.Get("/Ladders/Users?Sorting=Nejsledovan%C4%9Bj%C5%A1%C3%AD&Selection=Sleduji").Text();
                // The users ladder, sorted and filtered by the given query, shows ota's own rank
                // as 2 and leaves admin out.
                Assert.Contains("Vaše pořadí: 2.", page);
                Assert.DoesNotContain(">admin</a>", page);
                // Anonymous visitors get no Selection field.
                Assert.DoesNotContain("name=\"Selection\"", site.NewClient().Get("/Ladders/Users").Text());
            }
        }
    }
}

/*
 * Checks the public article, company and user profile pages against data built through one admin
 * client. Game creates a publisher company "name A" and a developer "name B" before the game
 * itself. Article creates an article with a picture and publishes it at a given time. Page and
 * Code use fresh anonymous clients, so they show what a visitor sees, and names ending in 6 keep
 * these rows apart from other tests.
 */
using System.IO;
using System.Net.Http;
using Xunit;

namespace ZenmeTix.Tests
{
    [Collection("Site")]
    public class ProfilesTests
    {
        private readonly SiteFixture site;
        private readonly byte[] png;
        private readonly HttpClient admin;

        public ProfilesTests(SiteFixture site)
        {
            this.site = site;
            admin = site.Admin();
            png = File.ReadAllBytes(Path.Combine(site.SiteDirectory, "Content/ImagesDB/Games/default.png"));
        }

        /// <summary>
        /// The pieces join into "SELECT &lt;column&gt; FROM &lt;table&gt; WHERE
        /// &lt;column&gt;='&lt;name&gt;'", so sql must end with the compared column.
        /// </summary>
        private string Id(string sql, string name) => site.Query("SELECT " + sql + "='" + name + "'");
        private string User(string name) => Id("Id FROM AspNetUsers WHERE UserName", name);
        private string Firm(string name) => Id("CompanyID FROM Companies WHERE Name", name);
        /// <summary>
        /// One minute before now, formatted to the minute, so a publish date set with it is already
        /// in the past.
        /// </summary>
        private static string Ago => System.DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm");
        private string Page(string url) => site.NewClient().Get(url).Text();
        private int Code(string url) => (int)site.NewClient().Get(url).StatusCode;

        // firmy name A (vydavatel), name B (vývojář) a hra name
        private string Game(string name)
        {
            foreach (var c in new[] { " A", " B" })
                admin.PostFile("/AdminCompanies/Create", "file", "f.png", png, "Name", name + c);
            // Firm looks up the two companies just created.
            admin.Post("/AdminGames/Create", "Name", name, "NameCz", name, "PublisherID", Firm(name + " A"), "DeveloperID", Firm(name + " B"));
            return Id("GameID FROM Games WHERE Name", name);
        }

        private string Article(string title, string game, string date)
        {
            admin.PostFile("/AdminArticles/Create", "file", "a.png", png, "Title", title, "Annotation", "A", "Body", "B", "ReviewOfGameID", game);
            var id = Id("ArticleID FROM Articles WHERE Title", title);
            admin.Post("/AdminArticles/Publish/" + id, "datetime", date);
            return id;
        }

        [Fact]
        public void ArticleLists()
        {
            var review = Article("Recenze6", Game("Hra6"), Ago);
            // Game "0" gives the article no reviewed game, and a far future date keeps it out of
            // the lists.
            var article = Article("Clanek6", "0", "2099-01-01");
            Assert.DoesNotContain("Clanek6", Page("/Articles"));
            admin.Post("/AdminArticles/Publish/" + article, "datetime", Ago);
            Assert.Contains("Clanek6", Page("/Articles"));
            var reviews = Page("/Articles/Reviews");
            Assert.Contains("Recenze6", reviews);
            // Only the article with a reviewed game counts as a review.
            Assert.DoesNotContain("Clanek6", reviews);
            Assert.Contains(">Hra6</a>", Page("/Articles/Article/" + review));

            admin.Post("/AdminArticletags/Create", "Name", "Tag6");
            var tag = Id("ArticleTagID FROM ArticleTags WHERE Name", "Tag6");
            admin.Post("/AdminArticles/ConnectTag/" + article, "tagID", tag);
            Assert.Contains("Clanek6", Page("/Articles/Tag/" + tag));

            site.Register("pisatel6");
            // A user without articles has no author page and gets 404.
            Assert.Equal(404, Code("/Articles/Author/" + User("pisatel6")));
        }

        [Fact]
        public void Companies()
        {
            Game("Zzz6");
            // category=1 lists the developer company B but not the publisher A.
            var developers = Page("/Companies?category=1&sort=2");
            Assert.Contains("Zzz6 B", developers);
            Assert.DoesNotContain("Zzz6 A", developers);
            var sorted = Page("/Companies?sort=2");
            // With sort=2, company B must be found at or before company A.
            Assert.InRange(sorted.IndexOf("Zzz6 B"), 0, sorted.IndexOf("Zzz6 A"));
            Assert.Contains(">Zzz6</a>", Page("/Companies/Company/" + Firm("Zzz6 A")));
            Assert.Equal(404, Code("/Companies/Company/99999"));
        }

        [Fact]
        public void ProfileSectionsAndFollowing()
        {
            var user = site.Register("profil6");
            var id = User("profil6");
            var game = Game("Prof6");
            admin.Post("/AdminGames/ConnectInteresting", "GameID", game, "AuthorID", id, "Text", "Zaj6");
            admin.Post("/AdminGames/ConnectPlot", "GameID", game, "AuthorID", id, "Text", "Obsah6");
            admin.Post("/AdminCompanies/CreateBiographer", "CompanyID", Firm("Prof6 A"), "UserID", id, "Text", "Bio6");
            user.Post("/Games/RateGame", "id", game, "rate", "4", "comment", "Kom6");
            site.Register("sledovany6");
            var target = "/Users/Profile/" + User("sledovany6");
            var toggle = "/Users/DeFriend/" + User("sledovany6");
            // DeFriend toggles following: this first post starts following and reports the change,
            // and the post near the end stops it.
            Assert.Contains("změněno", user.Post(toggle).Text());
            Assert.Contains("Přestat sledovat", user.Get(target).Text());
            Assert.Contains(">profil6</a>", Page(target + "?section=Sledován"));
            // Pairs of section name and the text expected in it; the empty name is the default
            // section, so the loop steps by two.
            var items = new[] { "", "Zaj6", "Obsahy", "Obsah6", "Biografie", "Bio6", "Sleduje", ">sledovany6</a>", "Hodnocení", "Prof6</a>: 4", "Komentáře", "Kom6" };
            for (int i = 0; i < items.Length; i += 2)
                Assert.Contains(items[i + 1], Page("/Users/Profile/" + id + "?section=" + items[i]));
            user.Post(toggle);
            Assert.DoesNotContain(">sledovany6</a>", Page("/Users/Profile/" + id + "?section=Sleduje"));
            Assert.Equal(404, Code("/Users/Profile/nikdo"));
        }

        [Fact]
        public void EditProfile()
        {
            var user = site.Register("upraveny6");
            var id = User("upraveny6");
            // A one-byte file named .jpg is refused with the PNG-only message.
            Assert.Contains("typu PNG", user.PostFile("/Users/EditProfile", "File", "a.jpg", new byte[] { 1 }).Text());
            user.PostFile("/Users/EditProfile", "File", "a.png", png, "RealName", "Jan Upraveny", "City", "Brno", "Steam", "jan6", "ShowMail", "true");
            var profile = Page("/Users/Profile/" + id);
            // ShowMail true puts the address on the profile, and the avatar is stored under the
            // user id.
            foreach (var s in new[] { "Jan Upraveny", "Brno", "jan6", "upraveny6@example.cz", "Users/" + id + ".png" })
                Assert.Contains(s, profile);
            // Removes the uploaded avatar because it lands in the site directory, not in the
            // temporary data directory.
            File.Delete(Path.Combine(site.SiteDirectory, "Content/ImagesDB/Users", id + ".png"));
        }
    }
}

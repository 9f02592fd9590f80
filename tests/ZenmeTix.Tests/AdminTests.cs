/*
 * Drives the site's admin controllers end to end through one signed-in admin client. Results are
 * checked both in the returned HTML and directly in the SQLite database through the fixture's
 * Query. Add posts a Create form and reads back the new rowid, and Game uses Add to make a game
 * owned by one company. Submit replays an edit page's hidden fields plus overrides, so an edit
 * behaves like a browser form. Each test uses its own name prefix (A8, B8, …) so its rows do not
 * collide with other tests' rows in the shared database.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace ZenmeTix.Tests
{
    [Collection("Site")]
    public class AdminTests
    {
        private readonly SiteFixture site;
        /// <summary>
        /// Signed in once per test instance. xUnit builds a new instance for each test, so every
        /// test gets a fresh admin session.
        /// </summary>
        private readonly HttpClient admin;
        /// <summary>
        /// NoPicture is the text a Create form returns when posted without a file, and Unique is
        /// the text shown when a name already exists. Both stay HTML-encoded because they are
        /// matched against raw page source.
        /// </summary>
        private const string NoPicture = "Mus&#237; b&#253;t nahran&#253; obr&#225;zek.", Unique = "unik&#225;tn&#237;";

        public AdminTests(SiteFixture site)
        {
            this.site = site;
            admin = site.Admin();
        }

        /// <summary>
        /// Reuses the site's default game image as a valid upload.
        /// </summary>
        private byte[] Png => File.ReadAllBytes(site.SiteDirectory + "/Content/ImagesDB/Games/default.png");

        private string Q(string what, string table, string where) => site.Query("SELECT " + what + " FROM " + table + " WHERE " + where);

        // nový záznam formulářem Create, vrátí jeho ID (tabulka = název správy bez "Admin")
        private string Add(string controller, byte[] file, params string[] fields)
        {
            admin.PostFile("/" + controller + "/Create", "file", "f.png", file, fields);
            // The table is the controller name minus its five-letter prefix, so "AdminCompanies"
            // queries Companies. The row is found by the first field pair, which must therefore
            // identify it uniquely; Query gives "" if Create stored nothing.
            return Q("rowid", controller.Substring(5), fields[0] + " = '" + fields[1] + "'");
        }

        /// <summary>
        /// Passes c as both publisher and developer, with no file.
        /// </summary>
        private string Game(string name, string c) => Add("AdminGames", null, "Name", name, "NameCz", name, "PublisherID", c, "DeveloperID", c);

        // odešle formulář stránky se skrytými poli (bez tokenu, ten doplní PostFile) a zadanými poli
        private HttpResponseMessage Submit(string url, params string[] fields) => admin.PostFile(url, "file", "", null, Hidden(url).Concat(fields).ToArray());

        /// <summary>
        /// The regex needs the exact name, type, value attribute order of rendered hidden inputs
        /// and skips names starting with two underscores. That leaves the antiforgery token for
        /// Token to supply, and the matches flatten into name/value pairs ready for PostFile.
        /// </summary>
        private string[] Hidden(string url) => Regex.Matches(admin.Get(url).Text(), "name=\"((?!__)\\w+)\" type=\"hidden\" value=\"([^\"]*)\"").Cast<Match>()
            .SelectMany(m => new[] { m.Groups[1].Value, m.Groups[2].Value }).ToArray();

        // úprava s prázdným povinným polem a platným obrázkem vrátí formulář s chybou
        private void EmptyFieldWithPicture(string url, string field) =>
            Assert.Contains("Toto pole je povinn&#233;.", admin.PostFile(url, "file", "f.png", Png, Hidden(url).Concat(new[] { field, "" }).ToArray()).Text());

        [Fact]
        public void ArticleIsCreatedPublishedTaggedAndDeleted()
        {
            var g = Game("A8 hra", Add("AdminCompanies", Png, "Name", "A8 firma"));
            var t = Add("AdminArticletags", null, "Name", "A8 tag");
            var u = "/AdminArticles/";
            // Posting without a file must be refused, which is why the real Add below sends Png.
            Assert.Contains(NoPicture, admin.PostFile(u + "Create", "file", "", null, "Title", "A8 clanek").Text());
            var a = Add("AdminArticles", Png, "Title", "A8 clanek", "Annotation", "A", "ReviewOfGameID", g);
            Assert.Equal(g, Q("ReviewOfGame_GameID", "Articles", "rowid = " + a));
            var image = site.SiteDirectory + "/Content/ImagesDB/Article/" + a + ".png";
            Assert.True(File.Exists(image));

            var publish = u + "Publish/" + a;
            // The article was created without Body, so publishing is refused with a message naming
            // the required parts; the Submit below supplies Body.
            Assert.Contains("k vyd&#225;n&#237; titulek, anotaci a tělo", admin.Post(publish, "datetime", "").Text());
            EmptyFieldWithPicture(u + "Edit/" + a, "Title");
            Submit(u + "Edit/" + a, "Title", "A8 clanek", "Annotation", "A", "Body", "B");
            admin.Post(publish, "datetime", "24.12.2030 18:30");
            // The list shows the stored time with seconds, so the posted minutes come back with
            // ":00" appended.
            Assert.Contains("24.12.2030 18:30:00", admin.Get(u).Text());
            // An empty datetime takes the article back out of publication, removing the date from
            // the list.
            admin.Post(publish, "datetime", "");
            Assert.DoesNotContain("24.12.2030", admin.Get(u).Text());

            admin.Post(u + "ConnectTag/" + a, "tagID", t);
            admin.Post(u + "ConnectGame/" + a, "gameID", g);
            var page = admin.Get(u + "Edit/" + a).Text();
            // The edit page shows one DisConnect link per connected tag or game. These links prove
            // the connections, and their absence afterwards proves removal.
            Assert.Contains("DisConnectTag/" + a + "?tagID=" + t, page);
            Assert.Contains("DisConnectGame/" + a + "?gameID=" + g, page);
            admin.Post(u + "DisConnectTag/" + a + "?tagID=" + t);
            admin.Post(u + "DisConnectGame/" + a + "?gameID=" + g);
            Assert.DoesNotContain("DisConnect", admin.Get(u + "Edit/" + a).Text());

            admin.Post(u + "Delete/" + a);
            Assert.Empty(Q("1", "Articles", "rowid = " + a));
            // Deleting the article must also remove its image file, which is named by the article
            // id.
            Assert.False(File.Exists(image));
        }

        [Fact]
        public void ArticleTagIsCreatedAndRenamedUniquely()
        {
            var t = Add("AdminArticletags", null, "Name", "B8 tag");
            // Saving a tag under its own unchanged name must redirect (302) rather than trip the
            // uniqueness check against itself.
            Assert.Equal(302, (int)Submit("/AdminArticletags/Edit/" + t, "Name", "B8 tag").StatusCode);
            Submit("/AdminArticletags/Edit/" + t, "Name", "B8 tag2");
            Assert.Contains("B8 tag2 <a", admin.Get("/AdminArticletags").Text());
            Assert.Contains(Unique, admin.Post("/AdminArticletags/Create", "Name", "B8 tag2").Text());
        }

        [Fact]
        public void CompanyIsCreatedDeletedWhenUnusedAndHasBiographies()
        {
            var u = "/AdminCompanies/";
            var c = Add("AdminCompanies", Png, "Name", "C8 firma");
            Assert.Contains(Unique, admin.PostFile(u + "Create", "file", "l.png", Png, "Name", "C8 firma").Text());
            EmptyFieldWithPicture(u + "Edit/" + c, "Name");
            Game("C8 hra", c);
            // A company still referenced by a game cannot be deleted, while an unreferenced one is
            // removed.
            Assert.Contains("nejdř&#237;v upravte ty hry", admin.Post(u + "Delete/" + c).Text());
            var free = Add("AdminCompanies", Png, "Name", "C8 volna");
            admin.Post(u + "Delete/" + free);
            Assert.Empty(Q("1", "Companies", "rowid = " + free));

            Submit(u + "CreateBiographer/" + c, "Text", "C8 bio");
            // The biographer row has no other handle here, so it is found by its text.
            var b = Q("rowid", "Biographers", "Text = 'C8 bio'");
            Submit(u + "EditBiographer/" + b, "Text", "C8 bio2");
            Assert.Contains("C8 bio2 (admin", admin.Get(u + "Edit/" + c).Text());
            admin.Post(u + "DeleteBiographer/" + b);
            Assert.DoesNotContain("C8 bio2", admin.Get(u + "Edit/" + c).Text());
        }

        [Fact]
        public void EventsAndTopNewsAreCreatedEditedAndDeleted()
        {
            var e = Add("AdminEvents", null, "Name", "E8 akce", "Date", "2030-05-01");
            Submit("/AdminEvents/Edit/" + e, "Name", "E8 akce2", "Date", "2030-06-02");
            // DateAdded is compared as text: any value sorting after '2', such as a year in the
            // 2000s, passes, so this checks that a date is present.
            Assert.NotEmpty(Q("1", "Events", "Name = 'E8 akce2' AND Date LIKE '2030-06-02%' AND DateAdded > '2'"));
            admin.Post("/AdminEvents/Delete/" + e);
            Assert.Empty(Q("1", "Events", "rowid = " + e));

            Assert.Contains(NoPicture, admin.PostFile("/AdminTopnews/Create", "file", "", null, "Title", "T8", "Link", "/").Text());
            var n = Add("AdminTopnews", Png, "Title", "T8", "Link", "/");
            EmptyFieldWithPicture("/AdminTopnews/Edit/" + n, "Title");
            Submit("/AdminTopnews/Edit/" + n, "Title", "T8b", "Link", "/");
            Assert.NotEmpty(Q("1", "TopNews", "Title = 'T8b' AND Date > '2'"));
            admin.Post("/AdminTopnews/Delete/" + n);
            Assert.Empty(Q("1", "TopNews", "rowid = " + n));
        }

        [Fact]
        public void AdministratorRoleOpensAndClosesAdminPages()
        {
            using (var user = site.Register("r8user"))
            {
                var edit = "/AdminUsers/Edit/" + Q("Id", "AspNetUsers", "UserName = 'r8user'");
                Assert.Contains(edit, admin.Get("/AdminUsers").Text());
                // Without auto-redirect, a denied request carries a Location ending in the
                // access-denied page. An allowed one has none, and "" + null gives an empty
                // string.
                System.Func<string> redirect = () => "" + user.Get("/AdminEvents").Headers.Location;
                Assert.EndsWith("/Error/AccessDenied", redirect());
                // formulář z cizí stránky (bez tokenu) role nezmění
                admin.PostAsync(edit, new FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>("roles", "Administrator") })).Wait();
                Assert.EndsWith("/Error/AccessDenied", redirect());
                // Post adds the token, so this request takes effect and the role opens admin
                // pages.
                admin.Post(edit, "roles", "Administrator");
                Assert.Contains("value=\"Administrator\" checked=\"checked\"", admin.Get(edit).Text());
                Assert.Empty(redirect());
                // Posting with no roles field clears the user's roles and closes admin pages
                // again.
                admin.Post(edit);
                Assert.EndsWith("/Error/AccessDenied", redirect());
            }
        }
    }
}

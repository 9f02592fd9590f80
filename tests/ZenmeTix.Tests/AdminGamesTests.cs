/*
 * Exercises the game administration pages as the admin, reading form fields and links out of the
 * returned HTML and checking results on pages and in the database through SQL. xUnit builds a new
 * instance for each test, so every test makes its own company, named with a fresh GUID, to serve
 * as publisher and developer. The helpers create a game and find its ID, replay a form with some
 * fields changed, and post every unlink link of a game.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace ZenmeTix.Tests
{
    [Collection("Site")]
    public class AdminGamesTests
    {
        const string A = "/AdminGames/";
        readonly SiteFixture site;
        readonly HttpClient admin;
        readonly string company, images;
        readonly byte[] png;

        public AdminGamesTests(SiteFixture site)
        {
            this.site = site;
            admin = site.Admin();
            images = Path.Combine(site.SiteDirectory, "Content", "ImagesDB");
            png = File.ReadAllBytes(Path.Combine(images, "Games", "default.png"));
            var name = "ag-" + System.Guid.NewGuid();
            admin.PostFile("/AdminCompanies/Create", "file", "c.png", png, "Name", name);
            // The new company's ID is read back by its unique name.
            company = site.Query($"SELECT CompanyID FROM Companies WHERE Name = '{name}'");
        }

        /// <summary>
        /// The key column is the table name without its trailing s, plus ID: "Games" gives GameID
        /// and "Interestings" gives InterestingID.
        /// </summary>
        string Id(string table, string column, string value) => site.Query($"SELECT {table.TrimEnd('s')}ID FROM {table} WHERE {column} = '{value}'");

        HttpResponseMessage NewGame(string name, string file = "g.png") => admin.PostFile(A + "Create", "file", file, png,
            "Name", name, "NameCz", name, "DatePublishing", "2024-05-01", "PublisherID", company, "DeveloperID", company);

        string Game(string name)
        {
            NewGame(name);
            return Id("Games", "Name", name);
        }

        string Edit(string id) => admin.Get(A + "Edit/" + id).Text();

        /// <summary>
        /// Collects the name and value of hidden, text and date inputs whose markup lists name,
        /// type and value in that order, skipping names that start with two underscores. For
        /// name="Name" type="text" value="ag-edit" it yields Name → ag-edit. Select elements are
        /// not read, which is why callers add PublisherID and DeveloperID themselves. A repeated
        /// name makes ToDictionary throw.
        /// </summary>
        static Dictionary<string, string> Inputs(string page) =>
            Regex.Matches(page, "name=\"((?!__)[^\"]+)\" type=\"(?:hidden|text|date)\" value=\"([^\"]*)\"").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);

        /// <summary>
        /// Loads the form page, keeps its current values and overrides them with set, read as
        /// name-value pairs, so set needs an even length. It then posts to the action of the last
        /// form on the page.
        /// </summary>
        void Send(string url, params string[] set)
        {
            var page = admin.Get(A + url).Text();
            var fields = Inputs(page);
            for (int i = 0; i < set.Length; i += 2)
                fields[set[i]] = set[i + 1];
            admin.Post(Regex.Match(page, "<form action=\"([^\"]+)", RegexOptions.RightToLeft).Groups[1].Value, fields.SelectMany(f => new[] { f.Key, f.Value }).ToArray());
        }

        void Unlink(string id)
        {
            // Each DisConnect link removes one relation, so posting all of them clears the game's
            // links.
            foreach (Match l in Regex.Matches(Edit(id), A + "DisConnect[^\"]+"))
                admin.Post(l.Value);
        }

        [Fact]
        public void CreateGame()
        {
            var id = Game("ag-create");
            Assert.Contains($"(ag-create) <a href=\"{A}Edit/{id}", admin.Get(A).Text());
            Assert.True(File.Exists(Path.Combine(images, "Games", id + ".png")));
            // The bytes are the same PNG each time and only the file names differ, yet both
            // uploads are refused.
            Assert.All(new[] { "g.jpg", "obal" }, f => Assert.Contains("Obr&#225;zek mus&#237; b&#253;t typu PNG.", NewGame("ag-jpg", f).Text()));
            Assert.Contains("Toto pole je povinn&#233;.", NewGame("").Text());
        }

        [Fact]
        public void EditNameKeepsTheRest()
        {
            var id = Game("ag-edit");
            // These columns are not on the edit form, so the test sets them directly to check that
            // saving the form leaves them as they were.
            site.Query("UPDATE Games SET TotalRating = 50, hasImage = 0, DateCreated = '2020-01-02 03:04:05' WHERE GameID = " + id);
            var before = Inputs(Edit(id));
            Send("Edit/" + id, "Name", "ag-edited", "PublisherID", company, "DeveloperID", company);
            before["Name"] = "ag-edited";
            Assert.Equal(before, Inputs(Edit(id)));
            // Concatenating with an empty string makes SQLite return the stored date as text,
            // which is compared here by its start.
            Assert.StartsWith("2020-01-02 03:04:05", site.Query("SELECT '' || DateCreated FROM Games WHERE GameID = " + id));
            // prázdné povinné pole s platným obrázkem: formulář s chybou, obrázek se neuloží
            var fields = Inputs(Edit(id));
            fields["Name"] = "";
            Assert.Contains("Toto pole je povinn&#233;.", admin.PostFile(A + "Edit/" + id, "file", "n.png", png, fields.SelectMany(f => new[] { f.Key, f.Value }).Concat(new[] { "PublisherID", company, "DeveloperID", company }).ToArray()).Text());
            // hasImage was set to 0 above, so it still reading False shows that the invalid post
            // stored no image.
            Assert.Equal("False", site.Query("SELECT hasImage FROM Games WHERE GameID = " + id));
            // nový obrázek při úpravě: hra ho pak ukazuje
            admin.PostFile(A + "Edit/" + id, "file", "n.png", png, Inputs(Edit(id)).SelectMany(f => new[] { f.Key, f.Value }).Concat(new[] { "PublisherID", company, "DeveloperID", company }).ToArray());
            Assert.Equal("True", site.Query("SELECT hasImage FROM Games WHERE GameID = " + id));
        }

        [Fact]
        public void ConnectGamesTagsAndGenres()
        {
            string a = Game("ag-rel-a"), b = Game("ag-rel-b"), tag = Id("GameTags", "Name", "MMO"), genre = Id("Genres", "Name", "RPG");
            Send("ConnectGame/" + a, "gameID", b);
            Send("ConnectTag/" + a, "tagID", tag);
            Send("ConnectGenre/" + a, "genreID", genre);
            // The game link appears on both games' edit pages; here it is seen from b's side,
            // pointing back to a.
            Assert.Contains($"DisConnectGame/{b}?gameID={a}", Edit(b));
            Assert.All(new[] { $"Game/{a}?gameID={b}", $"Tag/{a}?tagID={tag}", $"Genre/{a}?genreID={genre}" }, l => Assert.Contains("DisConnect" + l, Edit(a)));
            Unlink(b);
            Unlink(a);
            Assert.DoesNotContain("DisConnect", Edit(a) + Edit(b));
        }

        [Fact]
        public void PlatformsFilterTheGamesList()
        {
            string a = Game("ag-pl-a"), b = Game("ag-pl-b"), pc = Id("Platforms", "Name", "PC"), xbox = Id("Platforms", "Name", "Xbox One");
            // The last pair repeats a and PC, and the detail page check below expects PC to be
            // listed only once.
            foreach (var set in new[] { new[] { a, pc }, new[] { a, xbox }, new[] { b, pc }, new[] { a, pc } })
                Send("ConnectPlatform/" + set[0], "platformID", set[1]);
            Assert.Contains("Platformy: PC, Xbox One<", site.NewClient().Get("/Games/Game/" + a + "?section=Videa").Text());
            var list = site.NewClient().Get("/Games?Platform=PC").Text();
            Assert.True(list.Contains(">ag-pl-a</a>") && list.Contains(">ag-pl-b</a>"));
            Assert.DoesNotContain(">ag-pl-b</a>", site.NewClient().Get("/Games?Platform=Xbox%20One").Text());
            // odkaz GET ani formulář bez tokenu hru neupraví
            admin.Get($"{A}DisConnectPlatform/{a}?platformID={pc}");
            // Neither the GET above nor this POST without a token changes anything, so the game
            // stays in the PC list.
            admin.PostAsync($"{A}DisConnectPlatform/{a}?platformID={pc}", null).Wait();
            Assert.Contains(">ag-pl-a</a>", site.NewClient().Get("/Games?Platform=PC").Text());
            // Unlike PostAsync above, the Post helper gets past the token check, and this time the
            // game leaves the list.
            admin.Post($"{A}DisConnectPlatform/{a}?platformID={pc}");
            Assert.DoesNotContain(">ag-pl-a</a>", site.NewClient().Get("/Games?Platform=PC").Text());
        }

        [Fact]
        public void FirstPlotIsSelected()
        {
            var id = Game("ag-plot");
            Send("ConnectPlot/" + id, "Text", "ag-plot-1");
            Send("ConnectPlot/" + id, "Text", "ag-plot-2");
            string p1 = Id("Plots", "Text", "ag-plot-1"), p2 = Id("Plots", "Text", "ag-plot-2");
            // The selected plot is the one whose edit link is followed by a strong element; right
            // after two plots are added, it is the first.
            Assert.Matches($"EditPlot/{p1}\">Upravit</a>\\s*<strong>", Edit(id));
            Send("EditPlot/" + p2, "Text", "ag-plot-2b");
            admin.Post($"{A}SelectPlot/{p2}?gameID={id}");
            Assert.Matches($"ag-plot-2b <a href=\"{A}EditPlot/{p2}\">Upravit</a>\\s*<strong>", Edit(id));
        }

        [Fact]
        public void VideosInterestingsAndScreenshots()
        {
            var id = Game("ag-sections");
            Assert.Contains("Toto pole je povinn&#233;.", admin.Post(A + "ConnectVideo/" + id, "Title", "ag-video").Text());
            Send("ConnectVideo/" + id, "Title", "ag-video", "Link", "http://video.cz/1");
            Send($"EditVideo/{Id("Videos", "Title", "ag-video")}?gameID={id}", "Title", "ag-video2");
            Send("ConnectInteresting/" + id, "Text", "ag-int");
            Send("EditInteresting/" + Id("Interestings", "Text", "ag-int"), "Text", "ag-int2");
            // Three arbitrary bytes under a .jpg name are accepted as a screenshot and stored in a
            // file named after its ID.
            admin.PostFile(A + "ConnectScreenshot/" + id, "file", "s.jpg", new byte[] { 1, 2, 3 }, "Title", "ag-shot");
            var file = Path.Combine(images, "Screenshots", Id("Screenshots", "Title", "ag-shot") + ".jpg");
            Assert.True(File.Exists(file));
            Assert.Contains("Mus&#237; b&#253;t nahran&#253; obr&#225;zek.", admin.PostFile(A + "ConnectScreenshot/" + id, "file", null, null).Text());

            Assert.Matches(@"ag-video2 \(http://video.cz/1\)[\s\S]*ag-int2 <a", Edit(id));
            // Unlinking the screenshot also deletes its file, as the last check shows.
            Unlink(id);
            Assert.DoesNotContain("DisConnect", Edit(id));
            Assert.False(File.Exists(file));
        }
    }
}

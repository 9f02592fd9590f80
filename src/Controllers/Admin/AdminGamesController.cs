/*
 * An administrator controller that manages game records and everything attached to them, all
 * through one Entity Framework context. Game create and edit accept an optional PNG cover, stored
 * on disk under the game's key. Related games, tags, genres and platforms are linked and unlinked
 * by POST actions that check membership before changing a collection. Videos, screenshots,
 * interestings and plots are created, edited or removed as separate rows. Almost every successful
 * action redirects back to the owning game's Edit page, which acts as the hub for this controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZenmeTix.Models;
using System.Data.Entity;
using System.IO;
using Welteza.Utilities;


namespace ZenmeTix.Controllers.Admin
{
    [CustomAuthorize(Roles = "Administrator")]
    public class AdminGamesController : Controller
    {
        /// <summary>
        /// One context per controller instance, so every entity found or attached during a request
        /// is tracked by it, and each SaveChanges call commits all pending changes at once; Dispose
        /// releases it at the end of the request.
        /// </summary>
        private ApplicationDbContext db = new ApplicationDbContext();

        // GET: /Admin/Games/
        public ActionResult Index()
        {   
            // Oldest games are listed first, ordered by DateCreated ascending.
            return View(db.Games.OrderBy(a => a.DateCreated).ToList());
        }

        // GET: /Admin/Games/Create
        public ActionResult Create()
        {
            return View();
        }


        // POST: /Admin/Games/Create

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(Game game, HttpPostedFileBase file)
        {
            // When validation fails, nothing is written and the form is shown again with the
            // posted values.
            if (ModelState.IsValid)
            {
                if (file != null)
                {
                    // The limit is 200 * 1024 = 204,800 bytes; a file of exactly that size passes,
                    // and one byte more is rejected before anything is saved.
                    if (file.ContentLength > (200 * 1024))
                    {
                        ModelState.AddModelError("", "Obrázek musí mít maximálně 175 KB");
                        return View(game);
                    }

                    string[] formats = new string[] { "png" };
                    // The extension is taken from the client's file name and lowercased, so
                    // "Cover.PNG" gives "png" and passes, while a name with no extension gives an
                    // empty string and fails.
                    string ext = Path.GetExtension(file.FileName).TrimStart('.').ToLowerInvariant();

                    if (!formats.Contains(ext))
                    {
                        ModelState.AddModelError("", "Obrázek musí být typu PNG.");
                        return View(game);
                    }

                    // The flag is set only after both checks pass, so any rejection returns before
                    // the game is added to the context.
                    game.hasImage = true;
                }

                db.Games.Add(game);
                // Saving before writing the file means game.GameID holds the stored row's key when
                // the file name is built.
                db.SaveChanges();

                // The cover is stored as "<GameID>.png", so game 12 writes 12.png; an existing
                // file with that name is overwritten.
                if (game.hasImage)
                    file.SaveAs(Path.Combine(Server.MapPath("~/Content/ImagesDB/Games/"), game.GameID + ".png"));

  

                return RedirectToAction("Index");
            }

            return View(game);
        }

        // GET: /Admin/Games/Edit/5

        public ActionResult Edit(int id = 0)
        {
            Game game = db.Games.Find(id);
            if (game == null)
            {
                return HttpNotFound();
            }
            return View(game);
        }

        // POST: /Admin/Games/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(Game game, HttpPostedFileBase file)
        {
            if (ModelState.IsValid)
            {
                // Attaching the posted object as Modified marks every scalar property as changed,
                // so fields the form does not post are written with whatever the model binder
                // produced for them.
                db.Entry(game).State = EntityState.Modified;
                db.SaveChanges();
            }

            // The image is handled only after the game row has been saved, so a rejected file
            // redisplays the form with the other edits already committed.
            if (ModelState.IsValid && file != null)
            {
                if (file.ContentLength > (200 * 1024))
                {
                    ModelState.AddModelError("file", "Obrázek musí mít maximálně 175 KB");
                    return View(game);
                }

                string[] formats = new string[] { "png" };
                string ext = Path.GetExtension(file.FileName).TrimStart('.').ToLowerInvariant();

                if (!formats.Contains(ext))
                {
                    ModelState.AddModelError("file", "Obrázek musí být typu PNG.");
                    return View(game);
                }


                // The game is still tracked from the attach above, so setting hasImage and calling
                // SaveChanges persists the flag after the file has been written; game 7 overwrites
                // 7.png.
                file.SaveAs(Path.Combine(Server.MapPath("~/Content/ImagesDB/Games/"), game.GameID + ".png"));
                game.hasImage = true;
                db.SaveChanges();
            }




            // ModelState can only be invalid here if binding or validation failed at the start,
            // because both file errors return early.
            if (ModelState.IsValid)
            {
                return RedirectToAction("Index");
            }
            return View(game);
        }




        public ActionResult ConnectGame(int id = 0)
        {
            Game game = db.Games.Find(id);
            if (game == null)
                return HttpNotFound();

            return View(game);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ConnectGame(int id = 0, int gameID = 0)
        {
            Game game = db.Games.Find(id);
            if (game == null)
                return HttpNotFound();

            Game secondGame = db.Games.Find(gameID);
            if (secondGame == null)
                return HttpNotFound();

            // Related-game links are kept two-way: each side is checked and added separately, so
            // an existing one-sided link gets completed instead of duplicated. If id equals
            // gameID, Find returns the same tracked instance, so the second check already finds
            // the link and adds nothing.
            if (!game.RelateGames.Contains(secondGame))
            {
                game.RelateGames.Add(secondGame);
                db.SaveChanges();
            }

            if (!secondGame.RelateGames.Contains(game))
            {
                secondGame.RelateGames.Add(game);
                db.SaveChanges();
            }

            return RedirectToAction("Edit", new { id = id });

        }


        /// <summary>
        /// Mirrors ConnectGame by removing the link from both sides; each removal is guarded, so a
        /// half link is cleared without error.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DisConnectGame(int id = 0, int gameID = 0)
        {
            Game game = db.Games.Find(id);
            if (game == null)
                return HttpNotFound();

            Game secondGame = db.Games.Find(gameID);
            if (secondGame == null)
                return HttpNotFound();

            if (game.RelateGames.Contains(secondGame))
            {
                game.RelateGames.Remove(secondGame);
                db.SaveChanges();
            }

            if (secondGame.RelateGames.Contains(game))
            {
                secondGame.RelateGames.Remove(game);
                db.SaveChanges();
            }


            return RedirectToAction("Edit", new { id = id });
        }
      






        // Tagy ke hře
        //
        // GET: /Admin/Games/ConnectTag
        public ActionResult ConnectTag(int id = 0)
        {
            Game game = db.Games.Find(id);
            if (game == null)
                return HttpNotFound();

            return View(game);
        }

        // POST: /Admin/Games/ConnectTag

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ConnectTag(int id = 0, int tagID = 0)
        {
            Game game = db.Games.Find(id);
            if (game == null)
                return HttpNotFound();

            GameTag tag = db.GameTags.Find(tagID);
            if (tag == null)
                return HttpNotFound();

            // The Contains guard makes repeated posts no-ops; an unknown game or tag ID returns
            // 404 instead of being skipped silently.
            if (!game.GameTags.Contains(tag))
            {
                game.GameTags.Add(tag);
                db.SaveChanges();
            }

            return RedirectToAction("Edit", new { id = id });

        }

        // POST: /Admin/Games/DisConnectTag/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DisConnectTag(int id = 0, int tagID = 0)
        {
            Game game = db.Games.Find(id);
            if (game == null)
                return HttpNotFound();

            GameTag tag = db.GameTags.Find(tagID);
            if (tag == null)
                return HttpNotFound();

            // Only the link in the game's collection is removed; the tag row itself stays.
            if (game.GameTags.Contains(tag))
            {
                game.GameTags.Remove(tag);
                db.SaveChanges();
            }

            return RedirectToAction("Edit", new { id = id });
        }



      



        // Žánry ke hře
        //
        // GET: /Admin/Games/ConnectGenre
        public ActionResult ConnectGenre(int id = 0)
        {
            Game game = db.Games.Find(id);
            if (game == null)
                return HttpNotFound();

            return View(game);
        }

        // POST: /Admin/Games/ConnectGenre/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ConnectGenre(int id = 0, int genreID = 0)
        {
            Game game = db.Games.Find(id);
            if (game == null)
                return HttpNotFound();

            Genre genre = db.Genres.Find(genreID);
            if (genre == null)
                return HttpNotFound();

            // Same add-if-absent pattern as tags, applied to the game's Genres collection.
            if (!game.Genres.Contains(genre))
            {
                game.Genres.Add(genre);
                db.SaveChanges();
            }

            return RedirectToAction("Edit", new { id = id });

        }

        // POST: /Admin/Games/DisConnectGenre/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DisConnectGenre(int id = 0, int genreID = 0)
        {
            Game game = db.Games.Find(id);
            if (game == null)
                return HttpNotFound();

            Genre genre = db.Genres.Find(genreID);
            if (genre == null)
                return HttpNotFound();

            // Removes only the link; the genre row is kept.
            if (game.Genres.Contains(genre))
            {
                game.Genres.Remove(genre);
                db.SaveChanges();
            }

            return RedirectToAction("Edit", new { id = id });
        }



        // Platformy ke hře
        //
        // GET: /Admin/Games/ConnectPlatform
        public ActionResult ConnectPlatform(int id = 0)
        {
            Game game = db.Games.Find(id);
            if (game == null)
                return HttpNotFound();

            return View(game);
        }

        // POST: /Admin/Games/ConnectPlatform/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ConnectPlatform(int id = 0, int platformID = 0)
        {
            Game game = db.Games.Find(id);
            if (game == null)
                return HttpNotFound();

            Platform platform = db.Platforms.Find(platformID);
            if (platform == null)
                return HttpNotFound();

            // Same add-if-absent pattern, applied to the game's Platforms collection.
            if (!game.Platforms.Contains(platform))
            {
                game.Platforms.Add(platform);
                db.SaveChanges();
            }

            return RedirectToAction("Edit", new { id = id });

        }

        // POST: /Admin/Games/DisConnectPlatform/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DisConnectPlatform(int id = 0, int platformID = 0)
        {
            Game game = db.Games.Find(id);
            if (game == null)
                return HttpNotFound();

            Platform platform = db.Platforms.Find(platformID);
            if (platform == null)
                return HttpNotFound();

            // Removes only the link; the platform row is kept.
            if (game.Platforms.Contains(platform))
            {
                game.Platforms.Remove(platform);
                db.SaveChanges();
            }

            return RedirectToAction("Edit", new { id = id });
        }



        // Videa ke hře
        //
        // GET: /Admin/Games/ConnectVideo
        public ActionResult ConnectVideo(int id = 0)
        {
            Game game = db.Games.Find(id);
            if (game == null)
                return HttpNotFound();

            // The game goes through ViewBag because the view's model is the new Video being
            // entered.
            ViewBag.Game = game;

            return View();
        }

        // POST: /Admin/Games/ConnectVideo

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ConnectVideo(Video video, int id = 0)
        {
            // Here id is the game's key; the video's fields come from the bound model.
            Game game = db.Games.Find(id);
            if (game == null)
                return HttpNotFound();

            if (ModelState.IsValid)
            {
                // The video is inserted as its own row first, then added to the game's Videos
                // collection and saved again to record the link.
                db.Videos.Add(video);
                db.SaveChanges();

                if (!game.Videos.Contains(video))
                {
                    game.Videos.Add(video);
                    db.SaveChanges();
                }

                return RedirectToAction("Edit", new { id = id });
            }

            // ViewBag.Game must be set again before redisplaying, or the view would have no game
            // to show.
            ViewBag.Game = game;
            return View(video);

        }



        // POST: /Admin/Games/DisConnectVideo

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DisConnectVideo(int id = 0, int gameID = 0)
        {
           
            // Here id is the video's key and gameID serves only for the redirect; no game is
            // looked up, and removing the row deletes the video rather than just unlinking it.
            Video video = db.Videos.Find(id);
            if (video == null)
                return HttpNotFound();

         
                db.Videos.Remove(video);
                db.SaveChanges();

            return RedirectToAction("Edit", new { id = gameID });

        }


        // GET: /Admin/Games/EditVideo

        public ActionResult EditVideo(int id = 0, int gameID = 0)
        {
            Video video = db.Videos.Find(id);
            if (video == null)
                return HttpNotFound();

            // Both the video and the game must exist, or the action returns 404.
            Game game = db.Games.Find(gameID);
            if (game == null)
                return HttpNotFound();

            ViewBag.Game = game;
        
        
               
            return View(video);
        }

        // POST: /Admin/Games/EditVideo/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult EditVideo(Video video, int id = 0)
        {
            // In this POST id is the game's key; the video's own key comes from the bound model
            // and decides which row the Modified attach updates.
            Game game = db.Games.Find(id);
            if (game == null)
                return HttpNotFound();

            if (ModelState.IsValid)
            {
                db.Entry(video).State = EntityState.Modified;
                db.SaveChanges();

                return RedirectToAction("Edit", new { id = id });
            }

            ViewBag.Game = game;
            return View(video);
        }




        // Screenshoty ke hře
        //
        // GET: /Admin/Games/ConnectScreenshot
        public ActionResult ConnectScreenshot(int id = 0)
        {
            // Same pattern as ConnectVideo: the game is passed through ViewBag while the view's
            // model is a new screenshot.
            Game model = db.Games.Find(id);
            if (model == null)
                return HttpNotFound();

            ViewBag.Game = model;

            return View();
        }

        // POST: /Admin/Games/ConnectScreenshot

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ConnectScreenshot(Screenshot screenshot, HttpPostedFileBase file, int id = 0)
        {
            Game game = db.Games.Find(id);
            if (game == null)
                return HttpNotFound();

            // Set before validation so every early return below still renders the form with its
            // game.
            ViewBag.Game = game;

            if (ModelState.IsValid && file != null)
            {
                // The limit is 1250 * 1024 = 1,280,000 bytes; larger uploads return the form
                // before anything is stored.
                if (file.ContentLength > (1250 * 1024))
                {
                    ModelState.AddModelError("", "Obrázek musí mít maximálně 1 MB");
                    return View(screenshot);
                }

                // Only the "jpg" extension is accepted, so "shot.jpeg" is rejected while
                // "SHOT.JPG" passes after lowercasing.
                string[] formats = new string[] { "jpg" };
                string ext = Path.GetExtension(file.FileName).TrimStart('.').ToLowerInvariant();

                if (!formats.Contains(ext))
                {
                    ModelState.AddModelError("", "Obrázek musí být typu JPG.");
                    return View(screenshot);
                }

                // The row is saved first so screenshot.ScreenshotID is set before the file name
                // "<ScreenshotID>.jpg" is built.
                db.Screenshots.Add(screenshot);
                db.SaveChanges();

                file.SaveAs(Path.Combine(Server.MapPath("~/Content/ImagesDB/Screenshots/"), screenshot.ScreenshotID + ".jpg"));

                if (!game.Screenshots.Contains(screenshot))
                {
                    game.Screenshots.Add(screenshot);
                    db.SaveChanges();
                }
            }
            else
            {
                // This branch runs when the model is invalid, when no file was sent, or both; each
                // cause adds its own error, so two messages can show at once.
                if (!ModelState.IsValid)
                    ModelState.AddModelError("", "Modelstate invalid.");

                if (file == null)
                    ModelState.AddModelError("", "Musí být nahraný obrázek.");

                return View(screenshot);

            }

            return RedirectToAction("Edit", new { id = id });
        }

        // POST: /Admin/Games/DisConnectScreenshot/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DisConnectScreenshot(int id = 0, int gameID = 0)
        {
            // The game is looked up only so an unknown gameID returns 404; here id is the
            // screenshot's key.
            Game game = db.Games.Find(gameID);
            if (game == null)
                return HttpNotFound();

            Screenshot screenshot = db.Screenshots.Find(id);
            if (screenshot == null)
                return HttpNotFound();
            
                // The row is deleted before the file. The path is built from id, which matches
                // ScreenshotID because Find just located that key.
                db.Screenshots.Remove(screenshot);
                db.SaveChanges();

                string path = Path.Combine(Server.MapPath("~/Content/ImagesDB/Screenshots/"), id + ".jpg");

                // When no file exists for that key, the deletion is skipped and the redirect still
                // happens.
                if (System.IO.File.Exists(path))
                    System.IO.File.Delete(path);

                return RedirectToAction("Edit", new { id = gameID });

        }




        // Další zajímavosti ke hře
        //
        // GET: /Admin/Games/ConnectInteresting
        public ActionResult ConnectInteresting(int id = 0)
        {
            Game game = db.Games.Find(id);
            if (game == null)
                return HttpNotFound();

            ViewBag.Game = game;

            return View();
        }

        // POST: /Admin/Games/ConnectInteresting

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ConnectInteresting(Interesting interesting)
        {
            // The game key comes from the posted Interesting rather than the route, and it is
            // checked before validation, so an unknown GameID returns 404 even when other fields
            // are invalid.
            Game game = db.Games.Find(interesting.GameID);
            if (game == null)
                return HttpNotFound();

            ViewBag.Game = game;

            if (ModelState.IsValid)
            {
                db.Interestings.Add(interesting);
                db.SaveChanges();

                return RedirectToAction("Edit", new { id = interesting.GameID });
            }

            return View(interesting);
           
            
        }



        // GET: /Admin/Games/EditInteresting

        public ActionResult EditInteresting(int id = 0)
        {
            Interesting interesting = db.Interestings.Find(id);
            if (interesting == null)
                return HttpNotFound();

            // The game is loaded from the record's GameID for display; it is not checked for null
            // here.
            ViewBag.Game = db.Games.Find(interesting.GameID);


            return View(interesting);
        }

        // POST: /Admin/Games/EditInteresting
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult EditInteresting(Interesting interesting)
        {
            
            // No existing row is loaded: the posted entity is attached as Modified, so the GameID
            // it carries is written as posted and also chooses the redirect target.
            if (ModelState.IsValid)
            {
                db.Entry(interesting).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Edit", new { id = interesting.GameID });
            }

            ViewBag.Game = db.Games.Find(interesting.GameID);

            return View(interesting);
        }



        // POST: /Admin/Games/DisConnectInteresting/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DisConnectInteresting(int id = 0, int gameID = 0)
        {
            Game game = db.Games.Find(gameID);
            if (game == null)
                return HttpNotFound();

            // The game is checked only for the 404 and the redirect; removing the row deletes the
            // interesting outright.
            Interesting interesting = db.Interestings.Find(id);
            if (interesting == null)
                return HttpNotFound();

            
                db.Interestings.Remove(interesting);
                db.SaveChanges();
                return RedirectToAction("Edit", new { id = gameID });
           
        }



        // Dějové zápletky ke hře
        //
        // GET: /Admin/Games/ConnectPlot
        public ActionResult ConnectPlot(int id = 0)
        {
            Game game = db.Games.Find(id);
            if (game == null)
                return HttpNotFound();

            ViewBag.Game = game;

            return View();
        }

        // POST: /Admin/Games/ConnectPlot

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ConnectPlot(Plot plot)
        {
            Game game = db.Games.Find(plot.GameID);
            if (game == null)
                return HttpNotFound();

            ViewBag.Game = game;

            // Read before the new plot is added, so it describes the game's plots as they were
            // before this post. A game with 0 plots gets the new one selected; a game with 2 keeps
            // its current selection.
            bool noneExist = game.Plots.Count == 0;

            if (ModelState.IsValid)
            {
                db.Plots.Add(plot);
                db.SaveChanges();

                if (noneExist)
                {
                    // Set after the first SaveChanges, so the plot already exists as a stored row
                    // when the game is marked Modified and saved to record it as SelectedPlot.
                    game.SelectedPlot = plot;
                    db.Entry(game).State = EntityState.Modified;
                    db.SaveChanges();
                }

                return RedirectToAction("Edit", new { id = plot.GameID });
            }

            return View(plot);


        }



        // GET: /Admin/Games/EditPlot


        public ActionResult EditPlot(int id = 0)
        {
            Plot plot = db.Plots.Find(id);
            if (plot == null)
                return HttpNotFound();

            // As in EditInteresting, the game comes from the record's GameID and is not checked
            // for null.
            ViewBag.Game = db.Games.Find(plot.GameID);


            return View(plot);
        }

        // POST: /Admin/Games/EditPlot
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult EditPlot(Plot plot)
        {

            if (ModelState.IsValid)
            {
                // The posted plot is attached as Modified without loading the stored row, so its
                // posted GameID is written and used for the redirect.
                db.Entry(plot).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Edit", new { id = plot.GameID });
            }

            ViewBag.Game = db.Games.Find(plot.GameID);

            return View(plot);
        }



        // POST: /Admin/Games/SelectPlot

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SelectPlot(int id = 0, int gameID = 0)
        {
            Game game = db.Games.Find(gameID);
            if (game == null)
                return HttpNotFound();

            Plot plot = db.Plots.Find(id);
            if (plot == null)
                return HttpNotFound();

            // Only a plot already in this game's Plots collection can be selected; any other ID
            // changes nothing and still redirects to the game's Edit page.
            if (game.Plots.Contains(plot))
            {
                game.SelectedPlot = plot;
                db.Entry(game).State = EntityState.Modified;
                db.SaveChanges();
            }

            return RedirectToAction("Edit", new { id = gameID });

        }

        protected override void Dispose(bool disposing)
        {
            // The context is released only on an explicit dispose, never from the finalizer path.
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }


    }
}

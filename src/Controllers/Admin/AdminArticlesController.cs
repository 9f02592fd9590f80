/*
 * Provides MVC actions for managing articles: listing, creating with a required PNG image kept on
 * disk, editing, deleting, publishing, and linking tags and related games. All actions work
 * through the single db context field, which Dispose releases with the controller. Create saves
 * the article before writing the image because the file is named after the ArticleID that the save
 * assigns. It then saves a second time to link the signed-in user as an author, while Edit does
 * this through AddAuthorToArticle. The tag and game link actions return to Edit, and the Publish
 * actions also require the Publisher role through CustomAuthorize.
 */
using Welteza.Utilities;
using ZenmeTix.Models;
using Microsoft.AspNet.Identity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZenmeTix.Controllers.Admin
{
    [CustomAuthorize(Roles = "Administrator")]
    public class AdminArticlesController : Controller
    {
        /// <summary>
        /// Shared by every action of this controller instance; entities found through it are
        /// tracked, so changing their collections and calling SaveChanges writes those changes.
        /// </summary>
        private ApplicationDbContext db = new ApplicationDbContext();

        //
        // GET: /AdminArticles/

        public ActionResult Index()
        {
            // Lists articles oldest first by Date_Created.
            return View(db.Articles.OrderBy(a => a.Date_Created).ToList());
        }

        //
        // GET: /AdminArticles/Create

        public ActionResult Create()
        {
            // Zero preselects no reviewed game; the POST looks the ID up and links nothing when
            // Find returns null.
            ViewBag.ReviewOfGameID = 0;

            return View();
        }

        //
        // POST: /AdminArticles/Create

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(Article article, HttpPostedFileBase file, int ReviewOfGameID = 0)
        {
            // Both valid model data and an uploaded file are needed; a missing file falls through
            // to the error added below.
            if (ModelState.IsValid && file != null)
            {
                // The limit is 179200 bytes, that is 175 × 1024.
                if(file.ContentLength > 179200)
                {
                    ModelState.AddModelError("", "Obrázek musí mít maximálně 150 KB");
                    return View(article);
                }

                string[] formats = { "png" };
                // The extension is taken from the file name and lower-cased, so "Logo.PNG" gives
                // "png" and passes, while "logo.jpg" gives "jpg" and is rejected.
                string ext = System.IO.Path.GetExtension(file.FileName).TrimStart('.').ToLowerInvariant();
                if (!formats.Contains(ext))
                {
                    ModelState.AddModelError("", "Obrázek musí být typu PNG.");
                    return View(article);
                }


                // With the default ReviewOfGameID of 0, Find normally returns null and the article
                // is stored without a reviewed game.
                Game gameROG = db.Games.Find(ReviewOfGameID);
                if (gameROG != null)
                {
                    article.ReviewOfGame = gameROG;
                }



                db.Articles.Add(article);
                // This first save assigns ArticleID, which the image file name on the next line
                // needs.
                db.SaveChanges();

                // Article 12 is stored as ~/Content/ImagesDB/Article/12.png; Edit overwrites and
                // DeleteConfirmed removes this same path.
                file.SaveAs(System.IO.Path.Combine(Server.MapPath("~/Content/ImagesDB/Article/"), article.ArticleID + ".png"));

                //přidání článku autorovy (aka aktuálnímu přihlášenému uživateli)
                ApplicationUser user = db.Users.Find(User.Identity.GetUserId());
                article.Authors.Add(user);
                // A second save is needed to persist the author link added after the article
                // already exists.
                db.SaveChanges();


                return RedirectToAction("Index");
            }

            // Puts the chosen game ID back so the redisplayed form keeps the selection.
            ViewBag.ReviewOfGameID = ReviewOfGameID;
            // This error is added whether or not the model itself was valid.
            if (file == null) ModelState.AddModelError("", "Musí být nahraný obrázek.");
            return View(article);
        }

        //
        // GET: /AdminArticles/Edit/5

        public ActionResult Edit(int id = 0)
        {
            Article article = db.Articles.Find(id);
            if (article == null)
            {
                return HttpNotFound();
            }

            // Passes the current reviewed game's ID to the form, or 0 when none is set.
            ViewBag.ReviewOfGameID = article.ReviewOfGame != null ? article.ReviewOfGame.GameID : 0;

            return View(article);
        }

        //
        // POST: /AdminArticles/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(Article article, HttpPostedFileBase file)
        {


            if (ModelState.IsValid)
            {
                // The posted article is attached and marked Modified, so SaveChanges overwrites
                // the stored row with the posted values.
                db.Entry(article).State = EntityState.Modified;
                // The text changes are saved before the image is checked, so a rejected image
                // returns the form with those changes already stored.
                db.SaveChanges();
                
            }

            // The image is optional on edit; without a file the existing image stays as it is.
            if(ModelState.IsValid && file != null)
            {
                if (file.ContentLength > 179200)
                {
                    ModelState.AddModelError("file", "Obrázek musí mít maximálně 150 KB");
                    return View(article);
                }


                string[] formats = { "png" };
                string ext = System.IO.Path.GetExtension(file.FileName).TrimStart('.').ToLowerInvariant();
                if (!formats.Contains(ext))
                {
                    ModelState.AddModelError("file", "Obrázek musí být typu PNG.");
                    return View(article);
                }

                // Overwrites the article's existing image, which uses the same ID-based name.
                file.SaveAs(System.IO.Path.Combine(Server.MapPath("~/Content/ImagesDB/Article/"), article.ArticleID + ".png"));
            }

            // Runs whether or not the model was valid; it adds the current user as an author only
            // if they are not already linked.
            AddAuthorToArticle(article.ArticleID);



            if (ModelState.IsValid)
            {
                return RedirectToAction("Index");
            }
            return View(article);

        }

        //
        // GET: /AdminArticles/Delete/5

        public ActionResult Delete(int id = 0)
        {
            Article article = db.Articles.Find(id);
            if (article == null)
            {
                return HttpNotFound();
            }
            return View(article);
        }

        //
        // POST: /AdminArticles/Delete/5

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id = 0)
        {


            Article article = db.Articles.Find(id);
            if (article == null)
            {
                return HttpNotFound();
            }


            // Only id is bound here, so ModelState reflects only that binding.
            if (ModelState.IsValid)
            {

                db.Articles.Remove(article);

                db.SaveChanges();

                // The route id equals the removed article's ArticleID, so this is the image path
                // Create wrote.
                string path = System.IO.Path.Combine(Server.MapPath("~/Content/ImagesDB/Article/"), id + ".png");
                if (System.IO.File.Exists(path))
                    System.IO.File.Delete(path);

                return RedirectToAction("Index");
            }

            return View(article);
        }


        //
        // GET: /AdminArticles/Publish/5
        [CustomAuthorize(Roles = "Publisher")]
        public ActionResult Publish(int id = 0)
        {
            Article article = db.Articles.Find(id);
            if (article == null)
            {
                return HttpNotFound();
            }
            // The article goes to the view through ViewBag rather than as the model.
            ViewBag.Article = article;


            return View();
        }

        //
        // POST: /AdminArticles/Publish/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        [CustomAuthorize(Roles = "Publisher")]
        public ActionResult Publish(DateTime? datetime, int id = 0)
        {
            Article article = db.Articles.Find(id);
            if (article == null)
            {
                return HttpNotFound();
            }

            // When isPublishable returns false, nothing is saved and the form is shown again with
            // the article.
            if (article.isPublishable())
            {
                if (datetime.HasValue)
                {
                    // Publishes at the given time; without one, the parameterless overload is
                    // used.
                    article.Publish(datetime.Value);
                }
                else
                {
                    //vydání z aktuální časem
                    article.Publish();
                }

                // Marks the whole article as modified so the publication changes are written.
                db.Entry(article).State = EntityState.Modified;
                db.SaveChanges();

                return RedirectToAction("Index");
            }
            else
            {
                ModelState.AddModelError("", "článek musí mít k vydání titulek, anotaci a tělo");
                ViewBag.Article = article;
                return View();
            }
        }



        /// <summary>
        /// Shows the article to the view that posts a tag to link.
        /// </summary>
        public ActionResult ConnectTag(int id = 0)
        {
            Article article = db.Articles.Find(id);
            if (article == null)
            {
                return HttpNotFound();
            }
            return View(article);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ConnectTag(int id = 0, int tagID = 0)
        {
            Article article = db.Articles.Find(id);
            if (article == null)
            {
                return HttpNotFound();
            }

            ArticleTag tag = db.ArticleTags.Find(tagID);
            if (tag == null)
            {
                return HttpNotFound();
            }

            // Links the tag only if it is not already linked, so repeating the post adds no
            // duplicate.
            if(!article.ArticleTags.Contains(tag))
            {
                article.ArticleTags.Add(tag);
                db.SaveChanges();
            }

            // Returns to the article's edit page, where its links are managed.
            return RedirectToAction("Edit", new { id = id });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DisConnectTag(int id = 0, int tagID = 0)
        {
            Article article = db.Articles.Find(id);
            if (article == null)
            {
                return HttpNotFound();
            }

            ArticleTag tag = db.ArticleTags.Find(tagID);
            if (tag == null)
            {
                return HttpNotFound();
            }

            // Removes the tag only if it is linked; otherwise nothing is saved.
            if (article.ArticleTags.Contains(tag))
            {
                article.ArticleTags.Remove(tag);
                db.SaveChanges();
            }

            return RedirectToAction("Edit", new { id = id });
        }

        /// <summary>
        /// Shows the article to the view that posts a game to link as related.
        /// </summary>
        public ActionResult ConnectGame(int id = 0)
        {
            Article article = db.Articles.Find(id);
            if (article == null)
            {
                return HttpNotFound();
            }
            return View(article);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ConnectGame(int id = 0, int gameID = 0)
        {
            Article article = db.Articles.Find(id);
            if (article == null)
            {
                return HttpNotFound();
            }

            Game game = db.Games.Find(gameID);
            if (game == null)
            {
                return HttpNotFound();
            }

            // Adds the game only once, in the same way as tags.
            if (!article.RelatedGames.Contains(game))
            {
                article.RelatedGames.Add(game);
                db.SaveChanges();
            }

            return RedirectToAction("Edit", new { id = id });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DisConnectGame(int id = 0, int gameID = 0)
        {
            Article article = db.Articles.Find(id);
            if (article == null)
            {
                return HttpNotFound();
            }

            Game game = db.Games.Find(gameID);
            if (game == null)
            {
                return HttpNotFound();
            }

            // Removing an unlinked game is a no-op that still redirects to Edit.
            if (article.RelatedGames.Contains(game))
            {
                article.RelatedGames.Remove(game);
                db.SaveChanges();
            }

            return RedirectToAction("Edit", new { id = id });
        }

        /// <summary>
        /// Loads the article and the signed-in user from the context. It links them only when both
        /// exist and the user's Articles do not yet contain the article, so a second edit by the
        /// same user adds nothing.
        /// </summary>
        public void AddAuthorToArticle(int id)
        {
            Article article = db.Articles.Find(id);
            ApplicationUser user = db.Users.Find(User.Identity.GetUserId());

            if (article != null && user != null && !user.Articles.ToList().Contains(article))
            {
                article.Authors.Add(user);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Releases the shared context when the controller is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }

    }
}

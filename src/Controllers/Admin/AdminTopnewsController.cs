/*
 * Provides administrator pages to list, create, edit and delete top news records, each paired with
 * a PNG image stored on disk as the record's TopNewsID followed by ".png". Create and Edit share
 * the same image checks: a size limit of 281600 bytes and a png-only extension. Delete removes the
 * record first and then its image file by the same name. A single database context per controller
 * instance serves every action and is released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Welteza.Utilities;

using ZenmeTix.Models;

namespace ZenmeTix.Controllers.Admin
{
    [CustomAuthorize(Roles="Administrator")]
    public class AdminTopnewsController : Controller
    {
        /// <summary>
        /// Shared by every action of this controller instance and disposed in Dispose.
        /// </summary>
        private ApplicationDbContext db = new ApplicationDbContext();

        public ActionResult Index()
        {
            // Ordered by Date ascending, so the oldest item is listed first.
            var model = db.TopNews.OrderBy(a => a.Date).ToList();
            return View(model);
        }

        public ActionResult Create()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(TopNews topNews, HttpPostedFileBase file)
        {
            // An image is required on create; a valid model without a file falls to the else
            // branch and gets an added error.
            if (ModelState.IsValid && file != null)
            {
                // Files above 281600 bytes are rejected, so a 281601-byte upload returns the form
                // with an error.
                if (file.ContentLength > 281600)
                {
                    ModelState.AddModelError("", "Obrázek musí mít maximálně 250 KB");
                    return View(topNews);
                }

                string[] allowedExtensions = { "png" };

                // The extension is trimmed of its dot and lowercased, so "Banner.PNG" gives "png"
                // and passes, while a name with no extension gives an empty string and fails.
                string ext = Path.GetExtension(file.FileName).TrimStart('.').ToLowerInvariant();

                if (!allowedExtensions.Contains(ext))
                {
                    ModelState.AddModelError("", "Obrázek musí být typu PNG.");
                    return View(topNews);
                }
                else
                {
                    db.TopNews.Add(topNews);
                    db.SaveChanges();

                    // The image is written after SaveChanges, so its file name uses the TopNewsID
                    // the record holds once saved.
                    file.SaveAs(Path.Combine(Server.MapPath("~/Content/ImagesDB/TopNews/"), topNews.TopNewsID + ".png"));
                    
                    return RedirectToAction("Index");
                }
            }
            else
            {
                if (file == null)
                    ModelState.AddModelError("", "Musí být nahraný obrázek.");

                return View(topNews);
            }
        }

        //
        // GET: /AdminTopnews/Edit/5

        public ActionResult Edit(int id = 0)
        {
            TopNews topnews = db.TopNews.Find(id);
            if (topnews == null)
            {
                return HttpNotFound();
            }
            return View(topnews);
        }

        //
        // POST: /AdminTopnews/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(TopNews topNews, HttpPostedFileBase file)
        {
            // The record is saved before the image is checked, so a rejected image still leaves
            // the edited fields stored.
            if (ModelState.IsValid)
            {
                db.Entry(topNews).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
            }

            // The image is optional here; without a file the existing image on disk stays
            // untouched.
            if (ModelState.IsValid && file != null)
            {
                if (file.ContentLength > 281600)
                {
                    ModelState.AddModelError("file", "Obrázek musí mít maximálně 250 KB");
                    return View(topNews);
                }

                string[] allowedExtensions = { "png" };
                string ext = Path.GetExtension(file.FileName).TrimStart('.').ToLowerInvariant();

                if (!allowedExtensions.Contains(ext))
                {
                    ModelState.AddModelError("file", "Obrázek musí být typu PNG.");
                    return View(topNews);
                }
                // Overwrites any existing image for this record, since the name depends only on
                // TopNewsID.
                file.SaveAs(Path.Combine(Server.MapPath("~/Content/ImagesDB/TopNews/"), topNews.TopNewsID + ".png"));

            }

            // Reached only when no image error returned early; an invalid model redisplays the
            // form.
            if(ModelState.IsValid)
            {
                return RedirectToAction("Index");
            }
            return View(topNews);
        }

        //
        // GET: /AdminTopnews/Delete/5

        public ActionResult Delete(int id = 0)
        {
            TopNews topnews = db.TopNews.Find(id);
            if (topnews == null)
            {
                return HttpNotFound();
            }
            return View(topnews);
        }

        //
        // POST: /AdminTopnews/Delete/5

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id = 0)
        {
            TopNews topnews = db.TopNews.Find(id);

            if (topnews == null)
            {
                return HttpNotFound();
            }
            else if(ModelState.IsValid)
            {
                db.TopNews.Remove(topnews);
                db.SaveChanges();

                // Uses the same id-based name as Create and Edit, and the existence check lets
                // records without an image file be deleted.
                string _imageFullPath = Path.Combine(Server.MapPath("~/Content/ImagesDB/TopNews/"), id + ".png");
                if (System.IO.File.Exists(_imageFullPath))
                {
                    System.IO.File.Delete(_imageFullPath);
                }
                return RedirectToAction("Index");
            }
            return View(topnews);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }
    }
}

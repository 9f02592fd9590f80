/*
 * Provides create, edit, list and delete actions for article tags, using one context that Dispose
 * releases. Create and Edit reject a name that another stored tag already uses, and they add the
 * error to the Name field.
 */
using ZenmeTix.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Welteza.Utilities;

namespace ZenmeTix.Controllers.Admin
{
    [CustomAuthorize(Roles="Administrator")]
    public class AdminArticletagsController : Controller
    {
        /// <summary>
        /// Shared by all actions of this controller and released in Dispose.
        /// </summary>
        private ApplicationDbContext db = new ApplicationDbContext();

        //
        // GET: /AdminArticletags/

        public ActionResult Index()
        {
            // Lists tags in alphabetical order by Name.
            return View(db.ArticleTags.OrderBy(a => a.Name).ToList());
        }

        //
        // GET: /AdminArticletags/Create

        public ActionResult Create()
        {
            return View();
        }

        //
        // POST: /AdminArticletags/Create

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(ArticleTag tag)
        {
            // True when no stored tag has this Name. It is computed before the ModelState check so
            // the uniqueness error can be reported together with other validation errors.
            bool UniqueName = db.ArticleTags.Where(a => a.Name.Equals(tag.Name)).Count().Equals(0);

            if (ModelState.IsValid && UniqueName)
            {
                db.ArticleTags.Add(tag);
                db.SaveChanges();
                return RedirectToAction("Index");
            }

            // The error is attached to the Name field so the form shows it next to that input.
            if (!UniqueName) ModelState.AddModelError("Name", "Název musí být unikátní.");


            return View(tag);

        }

        //
        // GET: /AdminArticletags/Edit/5

        public ActionResult Edit(int id = 0)
        {
            ArticleTag tag = db.ArticleTags.Find(id);
            if (tag == null)
            {
                return HttpNotFound();
            }
            return View(tag);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(ArticleTag tag)
        {

            // Excludes the tag being edited, so saving tag 4 with its unchanged name "RPG" counts
            // 0 matches and passes.
            bool UniqueName = db.ArticleTags.Where(a => a.Name.Equals(tag.Name) && a.ArticleTagID != tag.ArticleTagID).Count().Equals(0);

            if (ModelState.IsValid && UniqueName)
            {
                // Attaches the posted tag as modified so its stored row is overwritten.
                db.Entry(tag).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            if (!UniqueName) ModelState.AddModelError("Name", "Název musí být unikátní.");
            return View(tag);
        }

        //
        // GET: /AdminArticletags/Delete/5

        public ActionResult Delete(int id = 0)
        {
            ArticleTag tag = db.ArticleTags.Find(id);
            if (tag == null)
            {
                return HttpNotFound();
            }
            return View(tag);
        }

        //
        // POST: /AdminArticletags/Delete/5

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id = 0)
        {
            ArticleTag tag = db.ArticleTags.Find(id);
            if (tag == null)
            {
                return HttpNotFound();
            }

            // Only id is bound, so ModelState reflects just that binding.
            if (ModelState.IsValid)
            {
                // Removes the tag row by its ID.
                db.ArticleTags.Remove(tag);
                db.SaveChanges();
                return RedirectToAction("Index");
            }

            return View(tag);
        }

        /// <summary>
        /// Disposes the context together with the controller.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }
    }
}

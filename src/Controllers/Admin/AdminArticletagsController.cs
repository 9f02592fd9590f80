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
        private ApplicationDbContext db = new ApplicationDbContext();

        //
        // GET: /AdminArticletags/

        public ActionResult Index()
        {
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
        public ActionResult Create(ArticleTag e)
        {
            bool UniqueName = db.ArticleTags.Where(a => a.Name.Equals(e.Name)).Count().Equals(0);

            if (ModelState.IsValid && UniqueName)
            {
                db.ArticleTags.Add(e);
                db.SaveChanges();
                return RedirectToAction("Index");
            }

            if (!UniqueName) ModelState.AddModelError("Name", "Název musí být unikátní.");


            return View(e);

        }

        //
        // GET: /AdminArticletags/Edit/5

        public ActionResult Edit(int id = 0)
        {
            ArticleTag e = db.ArticleTags.Find(id);
            if (e == null)
            {
                return HttpNotFound();
            }
            return View(e);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(ArticleTag e)
        {

            bool UniqueName = db.ArticleTags.Where(a => a.Name.Equals(e.Name) && a.ArticleTagID != e.ArticleTagID).Count().Equals(0);

            if (ModelState.IsValid && UniqueName)
            {
                db.Entry(e).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            if (!UniqueName) ModelState.AddModelError("Name", "Název musí být unikátní.");
            return View(e);
        }

        //
        // GET: /AdminArticletags/Delete/5

        public ActionResult Delete(int id = 0)
        {
            ArticleTag e = db.ArticleTags.Find(id);
            if (e == null)
            {
                return HttpNotFound();
            }
            return View(e);
        }

        //
        // POST: /AdminArticletags/Delete/5

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id = 0)
        {
            ArticleTag e = db.ArticleTags.Find(id);
            if (e == null)
            {
                return HttpNotFound();
            }

            if (ModelState.IsValid)
            {
                db.ArticleTags.Remove(e);
                db.SaveChanges();
                return RedirectToAction("Index");
            }

            return View(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }
    }
}

/*
 * Administrator pages to list, create, edit and delete Event records through one
 * ApplicationDbContext per controller instance. Each POST checks the bound model, writes it with
 * SaveChanges and redirects to the list, while an invalid model shows the form again with the
 * submitted values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZenmeTix.Models;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity;
using System.Data.Entity;
using Welteza.Utilities;

namespace ZenmeTix.Controllers.Admin
{
    [CustomAuthorize(Roles = "Administrator")]
    public class AdminEventsController : Controller
    {
        ApplicationDbContext db = new ApplicationDbContext();

        public ActionResult Index()
        {
            // Newest events first, unlike the company list, which is sorted oldest first.
            return View(db.Events.OrderByDescending(a => a.DateAdded).ToList());
        }

        //
        // GET: /Admin/Events/Create
        public ActionResult Create()
        {
            return View();
        }

        //
        // POST: /Admin/Events/Create
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(Event e)
        {
            if (ModelState.IsValid)
            {
                db.Events.Add(e);
                db.SaveChanges();
                return RedirectToAction("Index");
            }

            return View(e);
        }



        //
        // GET: /Admin/Events/Edit/5
        public ActionResult Edit(int id = 0)
        {
            // id is 0 when the route has none, and an unknown id returns 404 instead of an empty
            // form.
            Event e = db.Events.Find(id);
            if (e == null)
            {
                return HttpNotFound();
            }
            return View(e);
        }

        //
        // POST: /Admin/Events/Edit/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(Event e)
        {
            if (ModelState.IsValid)
            {
                // Attaches the posted event and marks it modified, so every mapped column is
                // overwritten with the form values.
                db.Entry(e).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            return View(e);
        }



        //
        // GET: /Admin/Events/Delete/5
        public ActionResult Delete(int id = 0)
        {
            Event e = db.Events.Find(id);
            if (e == null)
            {
                return HttpNotFound();
            }
            return View(e);
        }

        //
        // POST: /Admin/Events/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id = 0)
        {
            // The event is looked up again by id instead of being taken from the form, and a
            // missing one gives 404.
            Event e = db.Events.Find(id);

            if (e == null)
            {
                return HttpNotFound();
            }

            if (ModelState.IsValid)
            {
                db.Events.Remove(e);
                db.SaveChanges();
                return RedirectToAction("Index");
            }

            return View(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases this controller's context when the controller is disposed.
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }
    }
}

/*
 * Administrator pages for companies and their biographer entries, all working through one
 * ApplicationDbContext per controller instance. Company create and edit take a posted file that
 * must be a PNG under a byte limit; it is stored in Content/ImagesDB/Companies under the company's
 * CompanyID plus .png, which ties the database row to its image. Deleting a company also removes
 * that file, but is refused while Portfolio() returns anything. Every biographer action goes back
 * to the owning company's Edit page using the biographer's CompanyID.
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
using System.IO;
using Welteza.Utilities;


namespace ZenmeTix.Controllers.Admin
{
    [CustomAuthorize(Roles = "Administrator")]
    public class AdminCompaniesController : Controller
    {
        /// <summary>
        /// Shared by every action of this controller instance, so entities found during a request
        /// are tracked here until Dispose below releases it.
        /// </summary>
        ApplicationDbContext db = new ApplicationDbContext();

        public ActionResult Index()
        {
            // Oldest companies first, since DateAdded is sorted ascending.
            return View(db.Companies.OrderBy(a => a.DateAdded).ToList());
        }

        //
        // GET: /Admin/Companies/Create
        public ActionResult Create()
        {
            return View();
        }

        //
        // POST: /Admin/Companies/Create
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(Company company, HttpPostedFileBase file)
        {
            // Counted in the database before the model is checked, so the result can both block
            // the insert and, at the end, attach the uniqueness error to the Name field.
            bool uniqueName = db.Companies.Where(a => a.Name.Equals(company.Name)).Count() == 0;

            if (ModelState.IsValid && uniqueName)
            {
                // A missing file is reported here only when everything else is valid; the failing
                // path adds the same error again further down.
                if(file == null)
                {
                    ModelState.AddModelError("", "Musí být nahraný obrázek.");
                    return View(company);
                }

                // Naplní pole povolených přípon
                string[] permittedExtensions = { "png" };

                // ContentLength is in bytes; a larger upload goes back to the form before its
                // extension is looked at.
                if (file.ContentLength > 179200)
                {
                    ModelState.AddModelError("", "Obrázek musí mít maximálně 150 KB");
                    return View(company);
                }else if (file != null)
                {
                    // Získá příponu z nahraného souboru
                    var fileExt = Path.GetExtension(file.FileName).TrimStart('.').ToLowerInvariant();

                    // Ověří, zda přípona obsažena v povolených příponách
                    if (!permittedExtensions.Contains(fileExt))
                    {
                        // Only the file name's extension is checked, lowercased first, so
                        // "logo.PNG" passes while "logo.jpg" or a name with no extension ends up
                        // here.
                        ModelState.AddModelError("", "Obrázek musí být typu PNG.");
                        return View(company);
                    }
                }


                // The row is inserted before the image is written because the file name is built
                // from CompanyID, which is read only after SaveChanges.
                db.Companies.Add(company);
                db.SaveChanges();
                file.SaveAs(Path.Combine(Server.MapPath("~/Content/ImagesDB/Companies/"), company.CompanyID + ".png"));
                return RedirectToAction("Index");

                
            }

            // Reached when model validation or the name check failed; all errors that apply are
            // collected so the form shows them together.
            if(file == null)
            {
                ModelState.AddModelError("", "Musí být nahraný obrázek.");
            }
            

            if(!uniqueName)
            {
                ModelState.AddModelError("Name", "Název musí být unikátní.");
            }

            return View(company);
        }

        //
        // GET: /Admin/Companies/Edit/5
        public ActionResult Edit(int id = 0)
        {
            // id is 0 when the route has none, and an unknown id returns 404 instead of an empty
            // form.
            Company company = db.Companies.Find(id);
            if (company == null)
            {
                return HttpNotFound();
            }
            return View(company);
        }

        //
        // POST: /Admin/Companies/Edit/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(Company company, HttpPostedFileBase file)
        {
            if (ModelState.IsValid)
            {
                // Attaches the posted company and marks it modified, so SaveChanges writes every
                // mapped column from the form values.
                db.Entry(company).State = EntityState.Modified;
                db.SaveChanges();
            }

            //validace vstupu
            if (ModelState.IsValid && file != null)
            {
                // Uses the same size and PNG checks as Create, but a missing file is allowed and
                // leaves the stored image in place; errors here are keyed to the file field.
                if (file.ContentLength > 179200)
                {
                    ModelState.AddModelError("file", "Obrázek musí mít maximálně 150 KB");
                    return View(company);
                }
                else
                {

                    // Naplní pole povolených přípon
                    string[] permittedExtensions = { "png" };

                    // Získá příponu z nahraného souboru
                    var fileExt = Path.GetExtension(file.FileName).TrimStart('.').ToLowerInvariant();

                    // Ověří, zda přípona obsažena v povolených příponách
                    if (!permittedExtensions.Contains(fileExt))
                    {
                        ModelState.AddModelError("file", "Obrázek musí být typu PNG.");
                        return View(company);
                    }
                    // Written under the same CompanyID-based name, replacing any earlier image for
                    // this company.
                    file.SaveAs(Path.Combine(Server.MapPath("~/Content/ImagesDB/Companies/"), company.CompanyID + ".png"));
                }
            }

            // Image errors have already returned above, so this only chooses between the redirect
            // and showing model errors again.
            if (ModelState.IsValid)
            {
                return RedirectToAction("Index");
            }
            return View(company);
        }



        //
        // GET: /Admin/Companies/Delete/5
        public ActionResult Delete(int id = 0)
        {
            Company company = db.Companies.Find(id);
            if (company == null)
            {
                return HttpNotFound();
            }
            return View(company);
        }

        //
        // POST: /Admin/Companies/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id = 0)
        {
            Company company = db.Companies.Find(id);

            if (company == null)
            {
                return HttpNotFound();
            }

            // Deletion goes ahead only when Portfolio() yields nothing; otherwise the message says
            // that games list this company as developer or publisher and have to be edited first.
            if (ModelState.IsValid && company.Portfolio().Count() == 0)
            {
                db.Companies.Remove(company);
                db.SaveChanges();
                // The route id equals the removed company's CompanyID because Find used it, and
                // the Exists check lets a company with no image be deleted without an exception.
                string fullPath = Path.Combine(Server.MapPath("~/Content/ImagesDB/Companies/"), id + ".png");
                if (System.IO.File.Exists(fullPath)) System.IO.File.Delete(fullPath);
                return RedirectToAction("Index");
            }

            ModelState.AddModelError("", "Některé hry mají tuto firmu svázánu jako vývojáře nebo vydavatele. Pro smazání firmy nejdřív upravte ty hry.");

            return View(company);
        }



        //Další CRUD záležitosti
        //
        // GET: /Admin/Companies/CreateBiographer/5
        public ActionResult CreateBiographer(int id = 0)
        {
            Company company = db.Companies.Find(id);
            if (company == null)
            {
                return HttpNotFound();
            }

            // The owning company's id reaches the view through ViewBag, so the new biographer can
            // be posted back with its CompanyID.
            ViewBag.CompanyID = id;
            return View();
        }

        //
        // POST: /Admin/Companies/CreateBiographer
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CreateBiographer(Biographer bio)
        {
            if (ModelState.IsValid)
            {
                db.Biographers.Add(bio);
                db.SaveChanges();
                // Returns to the owning company's Edit page, using the CompanyID posted with the
                // biographer.
                return RedirectToAction("Edit", new { id = bio.CompanyID });
            }

            return View(bio);
        }

        //
        // GET: /Admin/Companies/EditBiographer/5
        public ActionResult EditBiographer(int id = 0)
        {
            Biographer bio = db.Biographers.Find(id);
            if (bio == null)
            {
                return HttpNotFound();
            }
            return View(bio);
        }

        //
        // POST: /Admin/Companies/EditBiographer/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult EditBiographer(Biographer bio)
        {
            if (ModelState.IsValid)
            {
                db.Entry(bio).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Edit", new { id = bio.CompanyID });
            }
            return View(bio);
        }


        //
        // GET: /Admin/Companies/DeleteBiographer/5
        public ActionResult DeleteBiographer(int id = 0)
        {
            Biographer bio = db.Biographers.Find(id);
            if (bio == null)
            {
                return HttpNotFound();
            }
            return View(bio);
        }

        //
        // POST: /Admin/Companies/DeleteBiographer/5
        [HttpPost, ActionName("DeleteBiographer")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteBiographerConfirmed(int id = 0)
        {
            Biographer bio = db.Biographers.Find(id);

            if (bio == null)
            {
                return HttpNotFound();
            }

            if (ModelState.IsValid)
            {
                db.Biographers.Remove(bio);
                db.SaveChanges();
                // bio is still held in memory after removal, so its CompanyID can still build the
                // redirect.
                return RedirectToAction("Edit", new { id = bio.CompanyID });
            }

            return View(bio);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the context held in the field above when the controller is disposed.
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }
    }
}

/*
 * Lets super administrators list users and set which roles each one belongs to. The GET edit
 * action reports membership in three named roles for the view, and the POST action makes the
 * user's memberships match the posted role names exactly. Role changes go through a UserManager
 * built on the controller's own database context, which is saved afterwards and disposed with the
 * controller.
 */
using System.Web;
using System.Web.Mvc;
using Welteza.Utilities;
using ZenmeTix.Models;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using System.Linq;
using System.Collections.Generic;

namespace ZenmeTix.Controllers.Admin
{
    [CustomAuthorize(Roles = "SuperAdministrator")]
    public class AdminUsersController : Controller
    {
        private ApplicationDbContext db = new ApplicationDbContext();

        //
        // GET: /AdminUsers/

        public ActionResult Index()
        {

            // Users are listed alphabetically by UserName.
            return View(db.Users.OrderBy(a => a.UserName).ToList());
        }

        

        //
        // GET: /AdminUsers/Edit/5

        public ActionResult Edit(string id)
        {
            ApplicationUser user = db.Users.Find(id);
            if (user == null)
            {
                return HttpNotFound();
            }
            else
            {
                // The UserManager wraps the same context, so its role queries and changes act on
                // this controller's data.
                var userManager = new UserManager<ApplicationUser>(new UserStore<ApplicationUser>(db));

                ViewBag.isAdmin = userManager.IsInRole(user.Id, "Administrator");
                ViewBag.isPublisher = userManager.IsInRole(user.Id, "Publisher");
                ViewBag.isSuper = userManager.IsInRole(user.Id, "SuperAdministrator");
                return View(user);
            }
        }

        //
        // POST: /AdminUsers/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(string id, string[] roles)
        {
            ApplicationUser user = db.Users.Find(id);

            if (user == null)
            {
                return HttpNotFound();
            }
            else
            {
                var userManager = new UserManager<ApplicationUser>(new UserStore<ApplicationUser>(db));

                var allRoles = db.Roles.Select(a => a.Name).ToList();
                // A post with no roles selected yields an empty list, which removes the user from
                // every role.
                var newRoles = roles == null ? new List<string>() : roles.ToList();

                // Every role in the database is visited, so posted names that match no stored role
                // are ignored. For a user in Administrator and Publisher who posts Publisher and
                // SuperAdministrator, Administrator is removed, Publisher is kept and
                // SuperAdministrator is added.
                foreach (string a in allRoles)
                {
                    if(newRoles.Contains(a))
                    {
                        if (!userManager.IsInRole(user.Id, a)) userManager.AddToRole(user.Id, a);
                    }
                    else
                    {
                        if (userManager.IsInRole(user.Id, a)) userManager.RemoveFromRole(user.Id, a);
                    }
                }
            }                      
            // Reached only when the user was found, since the missing-user branch returns first.
            db.SaveChanges();

            return RedirectToAction("Index");

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }
    }
}

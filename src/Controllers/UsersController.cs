/*
 * Serves a user's profile page and its paged sections, toggles following another user, and edits
 * the signed-in user's profile and avatar. Reads go through an Identity UserManager, which has its
 * own context. Writes load and save through the controller's db context. Each section action looks
 * up the user by id and returns 404 if there is none. It then sorts one of the user's collections,
 * cuts out one page, and puts the page number, page count and user id into ViewBag for the partial
 * view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZenmeTix.Models;
using ZenmeTix.Utilities;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using System.IO;

namespace ZenmeTix.Controllers
{
    public class UsersController : Controller
    {
        /// <summary>
        /// Context for the actions that change data. Entities that DeFriend and EditProfile modify
        /// are loaded and saved through this same instance.
        /// </summary>
        private ApplicationDbContext db = new ApplicationDbContext();
        /// <summary>
        /// Built on a separate ApplicationDbContext, so users returned by it are not tracked by db.
        /// It is used only for read-only lookups.
        /// </summary>
        private UserManager<ApplicationUser> manager = new UserManager<ApplicationUser>(new UserStore<ApplicationUser>(new ApplicationDbContext()));

	    /// <summary>
	    /// Page sizes, one per section. Each one is used both to slice the list and to compute that
	    /// section's total page count.
	    /// </summary>
	    private const int interestingItemsPerPage = 2;
        private const int plotItemsPerPage = 2;
        private const int bioItemsPerPage = 2;
        private const int userItemsPerPage = 4;
        private const int ratingItemsPerPage = 15;
        private const int commentaryItemsPerPage = 15;
        private const int ladderUserItemsPerPage = 10;

        // GET: Profile
        public ActionResult Profile(String id, String section, int page = 1)
        {

            // An unknown id returns 404 before anything is written to ViewBag.
            ApplicationUser user = manager.FindById(id);
            if (user == null)
            {
                return HttpNotFound();
            }

            ViewBag.Page = page;
            ViewBag.Section = section;
            // The signed-in user, looked up separately, so the view can compare it with the
            // profile owner.
            ViewBag.LoggedUser = manager.FindById(User.Identity.GetUserId());
            return View(user);
        }

        //----------------------------- SECTIONS -----------------------------------
        
        // GET: Users/Interestings
        public ActionResult User_Interestings(string id, int page = 1)
        {
            ViewBag.Section = "Zajímavosti";
	        ApplicationUser user = manager.FindById(id);
            if (user == null)
            {
                return HttpNotFound();
            }

            // Newest first; page n skips (n - 1) * size items. For example, page 3 with size 2
            // skips 4 and shows items 5 and 6.
            var interestings = user.Interestings.OrderByDescending(a => a.Date).Skip((page - 1) * interestingItemsPerPage).Take(interestingItemsPerPage).ToList();
            ViewBag.Page = page;
	        // The count covers the whole collection, not just the current page.
	        int itemsCount = user.Interestings.Count();
            ViewBag.TotalPages = TotalPageCounter.getTotalPages(itemsCount, interestingItemsPerPage);
	        ViewBag.UserID = id;

	        return PartialView(interestings);
        }

        // GET: Users/Plots
        public ActionResult User_Plots(string id, int page = 1)
        {
            ViewBag.Section = "Obsahy";
            ApplicationUser user = manager.FindById(id);
            if (user == null)
            {
                return HttpNotFound();
            }
            var plots = user.Plots.OrderByDescending(a => a.Date).Skip((page - 1) * plotItemsPerPage).Take(plotItemsPerPage).ToList();

            ViewBag.Page = page;
	        int itemsCount = user.Plots.Count();
            ViewBag.TotalPages = TotalPageCounter.getTotalPages(itemsCount, plotItemsPerPage);
	        ViewBag.UserID = id;

            return PartialView(plots);
        }

        // GET: Users/Bios
        public ActionResult User_Bios(string id, int page = 1)
        {
            ViewBag.Section = "Biografie";
	        ApplicationUser user = manager.FindById(id);
            if (user == null)
            {
                return HttpNotFound();
            }
            var biographies = user.Biographies.OrderByDescending(a => a.Date).Skip((page - 1) * bioItemsPerPage).Take(bioItemsPerPage).ToList();

            ViewBag.Page = page;
	        int itemsCount = user.Biographies.Count();
            ViewBag.TotalPages = TotalPageCounter.getTotalPages(itemsCount, bioItemsPerPage);
	        ViewBag.UserID = id;

	        return PartialView(biographies);
        }

        // GET: Users/Following
        public ActionResult User_Following(string id, int page = 1)
        {
            ViewBag.Section = "Sleduje";
	        ApplicationUser user = manager.FindById(id);
            if (user == null)
            {
                return HttpNotFound();
            }
            ViewBag.LoggedUser = manager.FindById(User.Identity.GetUserId());
	        // This local is replaced with the sliced page below. The count further down reads
	        // user.Following again, so it still counts every followed user.
	        var following = user.Following;
            // Sorted by user name in descending order, so Z comes before A. Four users per page.
            following = following.OrderByDescending(a => a.UserName).Skip((page - 1) * userItemsPerPage).Take(userItemsPerPage).ToList();

            ViewBag.Page = page;
	        int itemsCount = user.Following.Count();
            ViewBag.TotalPages = TotalPageCounter.getTotalPages(itemsCount, userItemsPerPage);
	        ViewBag.UserID = id;

	        return PartialView(following);
        }

        // GET: Users/Followed
        public ActionResult User_Followed(string id, int page = 1)
        {
            ViewBag.Section = "Sledován";
	        ApplicationUser user = manager.FindById(id);
            if (user == null)
            {
                return HttpNotFound();
            }
            // Passed to the view as the signed-in user, as in User_Following.
            ViewBag.LoggedUser = manager.FindById(User.Identity.GetUserId());
	        var followedBy = user.FollowedBy;
            followedBy = followedBy.OrderByDescending(a => a.UserName).Skip((page - 1) * userItemsPerPage).Take(userItemsPerPage).ToList();

            ViewBag.Page = page;
	        int itemsCount = user.FollowedBy.Count();
            ViewBag.TotalPages = TotalPageCounter.getTotalPages(itemsCount, userItemsPerPage);
	        ViewBag.UserID = id;

	        return PartialView(followedBy);
        }

        // GET: Users/Ratings
        public ActionResult User_Ratings(string id, int page = 1)
        {
            ViewBag.Section = "Hodnocení";
	        ApplicationUser user = manager.FindById(id);
            if (user == null)
            {
                return HttpNotFound();
            }
            // Ratings whose Rate is -1 are excluded here. The count below uses the same filter, so
            // the page count matches the filtered list.
            var ratings = user.Ratings.Where(i => i.Rate != -1).OrderByDescending(a => a.Date).Skip((page - 1) * ratingItemsPerPage).Take(ratingItemsPerPage).ToList();

            ViewBag.Page = page;
            int itemsCount = user.Ratings.Where(i => i.Rate != -1).Count();
            ViewBag.TotalPages = TotalPageCounter.getTotalPages(itemsCount, ratingItemsPerPage);
            ViewBag.UserID = id;

            return PartialView(ratings);
        }

        // GET: Users/Commentaries
        public ActionResult User_Commentaries(string id, int page = 1)
        {
            ViewBag.Section = "Komentáře";
	        ApplicationUser user = manager.FindById(id);
            if (user == null)
            {
                return HttpNotFound();
            }
            // Any rating with non-empty commentary is listed. The Rate filter from User_Ratings is
            // not applied, so a rating can appear in both sections.
            var ratings = user.Ratings.Where(i => !string.IsNullOrEmpty(i.Commentary)).OrderByDescending(a => a.Date).Skip((page - 1) * commentaryItemsPerPage).Take(commentaryItemsPerPage).ToList();

            ViewBag.Page = page;
            int itemsCount = user.Ratings.Where(i => !string.IsNullOrEmpty(i.Commentary)).Count();
            ViewBag.TotalPages = TotalPageCounter.getTotalPages(itemsCount, commentaryItemsPerPage);
            ViewBag.UserID = id;

            return PartialView(ratings);
        }

        // POST: Users/DeFriend
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeFriend(string id)
        {
            // The signed-in user comes from db rather than manager. That way the Following change
            // is tracked and saved, and Contains compares entities from the same context.
            ApplicationUser loggedUser = db.Users.Find(User.Identity.GetUserId());
            if (loggedUser == null)
            {
                return HttpNotFound();
            }

            ApplicationUser user = db.Users.Find(id);
            if (user == null)
            {
                return HttpNotFound();
            }

            // Acts as a toggle: one POST removes an existing follow, otherwise it adds one.
            if (loggedUser.Following.Contains(user))
            {
                loggedUser.Following.Remove(user);
            }
            else
            {
                loggedUser.Following.Add(user);
            }

            db.Entry(loggedUser).State = System.Data.Entity.EntityState.Modified;
            db.SaveChanges();

            // Returns the DeFriend view with no model.
            return View();
        }

        //Edit profile

        // GET: Users/EditProfile
        public ActionResult EditProfile()
        {
            ApplicationUser user = db.Users.Find(User.Identity.GetUserId());
            if (user == null)
            {
                return HttpNotFound();
            }
            // Fills the edit form from the stored user.
            return PartialView(new EditProfileViewModel(user));
        }

        // POST: Users/EditProfile
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult EditProfile(EditProfileViewModel model)
        {
            // Only the signed-in user's own record is edited. No id comes from the form.
            ApplicationUser editUser = db.Users.Find(User.Identity.GetUserId());
            if (editUser == null)
            {
                return HttpNotFound();
            }

            // Text fields are copied as they are, so an empty field clears the stored value.
            editUser.RealName = model.RealName;
            // Born and Sex change only when a value is supplied; otherwise the stored values are
            // kept.
            if (model.Born.HasValue)
            {
                editUser.Born = model.Born.Value;
            }
            if (model.Sex.HasValue)
            {
                editUser.Sex = model.Sex.Value;
            }
            editUser.City = model.City;
            editUser.ShowMail = model.ShowMail;
            editUser.Facebook = model.Facebook;
            editUser.Twitter = model.Twitter;
            editUser.Xbox = model.Xbox;
            editUser.Playstation = model.Playstation;
            editUser.Steam = model.Steam;
            editUser.ProfileContent = model.ProfileContent;

			// The image step is optional. If it fails validation, the method returns before
			// SaveChanges, so the fields assigned above are not saved in that request.
			if (model.File != null)
	        {
			  // The limit is 256000 + 25600 = 281600 bytes, which allows 25 kB above the 250 KB
			  // named in the message.
			  if (model.File.ContentLength > (250*1024) + (25*1024)) //tolerance 25 kB
			  {
				ModelState.AddModelError("file", "Obrázek musí mít maximálně 250 KB");
				return PartialView(model);
			  }

			  string[] formats = new string[] { "png" };
			  // Only the file name's extension is checked, and it is lowercased first, so
			  // "photo.PNG" passes.
			  string imageFormat = Path.GetExtension(model.File.FileName).TrimStart('.').ToLowerInvariant();
			  if (!formats.Contains(imageFormat))
			  {
				ModelState.AddModelError("file", "Obrázek musí být typu PNG.");
				return PartialView(model);
			  }

			  // The file is named after the user id, so a new upload replaces the earlier one. The
			  // view can then find it through hasImage.
			  model.File.SaveAs(Path.Combine(Server.MapPath("~/Content/ImagesDB/Users/"), editUser.Id + ".png"));

			  editUser.hasImage = true;
	        }

            // Marks the whole entity as modified, so every column is written, including hasImage
            // when an image was saved.
            db.Entry(editUser).State = System.Data.Entity.EntityState.Modified;
            db.SaveChanges();

            // Sends the user back to their full profile page.
            return RedirectToAction("Profile", new { id = editUser.Id });
        }

        protected override void Dispose(bool disposing)
        {
            // Only db is released here.
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }
    }
}

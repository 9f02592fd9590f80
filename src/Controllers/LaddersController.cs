/*
 * Serves two leaderboard pages. The first ranks released, rated games and can filter them by
 * platform, genre and year range. The second ranks users by cash or follower count in pages,
 * optionally narrowed to the people the signed-in user follows or the people who follow them. Both
 * actions load the current user through the identity manager and pass it to the view along with
 * the dropdown option lists. The controller disposes its own database context when it is disposed.
 */
using ZenmeTix.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Microsoft.AspNet.Identity;
using System.Linq.Expressions;

namespace ZenmeTix.Controllers
{
    public class LaddersController : Controller
    {

        private const int ITEMS_PER_PAGE = 10;
        //Db context
        private ApplicationDbContext db = new ApplicationDbContext();
        /// <summary>
        /// The manager runs on its own ApplicationDbContext, separate from db, so the users it
        /// returns are tracked by a different context than the games and lookups.
        /// </summary>
        private readonly UserManager<ApplicationUser> manager =
    new UserManager<ApplicationUser>(new Microsoft.AspNet.Identity.EntityFramework.UserStore<ApplicationUser>(new ApplicationDbContext()));

        //
        // GET: /Ladders/
        public ActionResult Index(string Platform,string Genre, int? YearFrom, int? YearTo)
        {
            var applicationUser = manager.FindById(User.Identity.GetUserId());

            //pass to view 
            ViewBag.LoggedUser = applicationUser;
            ViewBag.Platform = new SelectList(db.Platforms.Select(b => b.Name).Distinct().OrderBy(n => n));
            ViewBag.Genre = new SelectList(db.Genres.Select(b => b.Name).Distinct().OrderBy(n => n));
            // Year options run from the current year down to 1900; the count is the current year
            // minus 1900 plus one, so 1900 itself is included.
            ViewBag.YearFrom = new SelectList(Enumerable.Range(1900, DateTime.Now.Year - 1900 + 1).Reverse());
            ViewBag.YearTo = new SelectList(Enumerable.Range(1900, DateTime.Now.Year - 1900 + 1).Reverse());


            // The base query keeps only games whose publication date has already passed and that
            // have at least one rating; each filter below narrows it further.
            var query = db.Games.Where(i => (i.DatePublishing.HasValue && (i.DatePublishing.Value.CompareTo(DateTime.Now)) < 0) && i.Ratings.Count>0);
            if (!String.IsNullOrEmpty(Platform))
            {
                // If no platform has this name, FirstOrDefault yields 0, so the filter then keeps
                // only games linked to a platform with ID 0.
                int pID = db.Platforms.Where(a => a.Name.Equals(Platform)).Select(a => a.PlatformID).FirstOrDefault();
                query = query.Where(s => s.Platforms.Any(p => p.PlatformID == pID));
            }
            if (!String.IsNullOrEmpty(Genre))
            {
                int gID = db.Genres.Where(a => a.Name.Equals(Genre)).Select(a => a.GenreID).FirstOrDefault();
                query = query.Where(s => s.Genres.Any(a => a.GenreID == gID));
            }
            if (YearFrom != null)
            {
                query = query.Where(s => s.DatePublishing.HasValue && s.DatePublishing.Value.Year>= YearFrom.Value);
            }
            if (YearTo != null)
            {
                query = query.Where(s => s.DatePublishing.HasValue && s.DatePublishing.Value.Year <= YearTo.Value);
            }

            // TotalItems counts every matching game, while the list passed to the view holds at
            // most the 200 games with the highest TotalRating.
            ViewBag.TotalItems = query.Count();
            var games = query.OrderByDescending(a=>a.TotalRating).Take(200).ToList();
            return View(games);
        }

        //
        // GET: /Ladders/Users
        public ActionResult Users(string Sorting, string Selection, int page = 1)
        {
            var applicationUser = manager.FindById(User.Identity.GetUserId());

            //pass to view 
            ViewBag.LoggedUser = applicationUser;
            ViewBag.Sorting = new SelectList(new List<string> { "Nejbohatší", "Nejsledovanější" });
            if (applicationUser != null)
            {
                ViewBag.Selection = new SelectList(new List<string> { "Všichni", "Sleduji", "Sledují mě" });
            }

            // All users are loaded into memory, so the selection, sorting and paging below run in
            // LINQ to Objects.
            List<ApplicationUser> users = manager.Users.ToList();
            int totalUsers = users.Count;
            if (applicationUser != null)
            {
                if (!string.IsNullOrEmpty(Selection) && Selection.Equals("Sleduji"))
                {
                    List<ApplicationUser> followingOnly = new List<ApplicationUser>();
                    followingOnly.AddRange(applicationUser.Following);
                    // The signed-in user is added to their own list so they still appear in the
                    // ranking and get a position.
                    followingOnly.Add(applicationUser);
                    users = followingOnly;
                    totalUsers = followingOnly.Count;
                }
                else if (!string.IsNullOrEmpty(Selection) && Selection.Equals("Sledují mě"))
                {
                    List<ApplicationUser> followersOnly = new List<ApplicationUser>();
                    followersOnly.AddRange(applicationUser.FollowedBy);
                    followersOnly.Add(applicationUser);
                    users = followersOnly;
                    totalUsers = followersOnly.Count;
                }
            }
            if (string.IsNullOrEmpty(Sorting) || Sorting.Equals("Nejbohatší"))
            {
                users = users.OrderByDescending(a => a.Cash).ToList();            
            }
            else
            {
                users = users.OrderByDescending(a => a.FollowedBy.Count).ToList();
            }

            if (applicationUser != null)
            {
               // Gives the signed-in user's 1-based rank in the sorted list; if they are not in
               // it, IndexOf returns -1 and the rank becomes 0.
               ViewBag.LoggedUserIndex = users.IndexOf(applicationUser)+1;
            }
            // Page 1 skips 0 users and takes 10; page 3 skips 20 and shows ranks 21 to 30.
            var usersPaginated = users.Skip((page - 1) * ITEMS_PER_PAGE).Take(ITEMS_PER_PAGE).ToList();
            ViewBag.Page = page;
            ViewBag.TotalPages = ZenmeTix.Utilities.TotalPageCounter.getTotalPages(totalUsers, ITEMS_PER_PAGE);
            ViewBag.ladderUserItemsPerPage = ITEMS_PER_PAGE;
            return View(usersPaginated);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }
    }
}

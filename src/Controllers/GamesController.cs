/*
 * Serves the public game catalogue: a filtered, sorted and paged list of games, a detail page per
 * game whose sections load as partial views, and the actions a signed-in user takes to rate,
 * comment on, clear and thumb up ratings. All reads and writes go through the controller's one
 * ApplicationDbContext, while the signed-in user is found through a UserManager that has its own
 * separate context. Each user has at most one Rating row per game, holding both a score and a
 * comment, and Rate -1 means no score. The actions that change a score call UpdateTotalRating
 * afterwards so the game's stored TotalRating matches its ratings.
 */
using Microsoft.AspNet.Identity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZenmeTix.Models;
using System.Data.Entity;
using ZenmeTix.Utilities;
using System.Security.Principal;

namespace ZenmeTix.Controllers
{
    public class GamesController : Controller
    {
        /// <summary>
        /// Page size for the Index list; the other constants set the page sizes of the game detail
        /// sections.
        /// </summary>
        private const int ITEMS_PER_PAGE = 20;
        private const int articleItemsPerPage = 1;
        private const int screenshotItemsPerPage = 6;
        private const int videoItemsPerPage = 2;
        private const int interestingItemsPerPage = 20;
        private const int commentsItemsPerPage = 5;
        private const int ratesItemsPerPage = 12;
        /// <summary>
        /// One context per controller instance, shared by every action and released in Dispose.
        /// </summary>
        private ApplicationDbContext db = new ApplicationDbContext();
        /// <summary>
        /// Builds its own ApplicationDbContext, separate from db, so users it returns are not
        /// tracked by db; Dispose here does not release this context.
        /// </summary>
        private UserManager<ApplicationUser> manager = new UserManager<ApplicationUser>(new Microsoft.AspNet.Identity.EntityFramework.UserStore<ApplicationUser>(new ApplicationDbContext()));

        //
        // GET: /Games/

        public ActionResult Index(string ShowMore, string Platform, string Genre, int? YearFrom, int? YearTo, string Sort, string Developer, string Publisher, string[] game_atributes, int page = 1)
        {
            int returnedItemsCount;
            // Loads every game into memory, so all the filtering, sorting and paging below runs as
            // LINQ to Objects over the full table.
            List<Game> returnedGames = db.Games.ToList();
            var showMore = !string.IsNullOrEmpty(ShowMore);

            ViewBag.Platform = new SelectList(db.Platforms.Select(b => b.Name).Distinct().OrderBy(n => n));
            ViewBag.Genre = new SelectList(db.Genres.Select(b => b.Name).Distinct().OrderBy(n => n));
            // Year choices run from 1900 to the current year inclusive, newest first; in 2024 that
            // is 2024 - 1900 + 1 = 125 values.
            ViewBag.YearFrom = new SelectList(Enumerable.Range(1900, DateTime.Now.Year - 1900 + 1).Reverse());
            ViewBag.YearTo = new SelectList(Enumerable.Range(1900, DateTime.Now.Year - 1900 + 1).Reverse());
            ViewBag.Sort = new SelectList(new List<String> { "Nejnovější", "Nejstarší", "Nejlepší", "Nejhorší", "A -> Z", "Z -> A", "Čas vydání" });
            ViewBag.Developer = new SelectList(db.Companies.Where(a => a.GamesDeveloped.Count > 0).Select(b => b.Name).Distinct().OrderBy(n => n));
            ViewBag.Publisher = new SelectList(db.Companies.Where(a => a.GamesPublished.Count > 0).Select(b => b.Name).Distinct().OrderBy(n => n));

            if (!string.IsNullOrEmpty(Platform))
            {
                // An unknown platform name gives the default id 0, so the filter then keeps only
                // games linked to a platform whose id is 0.
                int pID = db.Platforms.Where(a => a.Name.Equals(Platform)).Select(a => a.PlatformID).FirstOrDefault();
                returnedGames = returnedGames.Where(s => s.Platforms.Any(p => p.PlatformID == pID)).ToList();
            }
            if (!string.IsNullOrEmpty(Genre))
            {
                int gID = db.Genres.Where(a => a.Name.Equals(Genre)).Select(a => a.GenreID).FirstOrDefault();
                returnedGames = returnedGames.Where(s => s.Genres.Any(a => a.GenreID == gID)).ToList();
            }
            // With either year bound set, games without a DatePublishing are dropped. YearFrom
            // 2010 keeps years of 2010 and later, and YearTo 2012 keeps 2012 and earlier, so both
            // together keep 2010 to 2012.
            if (YearFrom.HasValue) { returnedGames = returnedGames.Where(s => s.DatePublishing.HasValue && !(s.DatePublishing.Value.Year < YearFrom.Value)).ToList(); }
            if (YearTo.HasValue) { returnedGames = returnedGames.Where(s => s.DatePublishing.HasValue && !(s.DatePublishing.Value.Year > YearTo.Value)).ToList(); }

            List<string> game_atributes_list = new List<string>();

            // Developer, Publisher, attribute and Sort parameters apply only in the expanded form;
            // without ShowMore they are ignored and the list is sorted newest first.
            if (showMore)
            {
                if (!string.IsNullOrEmpty(Developer))
                {
                    int dID = db.Companies.Where(a => a.Name.Equals(Developer)).Select(a => a.CompanyID).FirstOrDefault();
                    // A company name that isn't found gives id 0, matched in the same way as the
                    // platform and genre filters.
                    returnedGames = returnedGames.Where(s => s.Developer.CompanyID == dID).ToList();
                }

                if (!string.IsNullOrEmpty(Publisher))
                {
                    int pID = db.Companies.Where(a => a.Name.Equals(Publisher)).Select(a => a.CompanyID).FirstOrDefault();
                    returnedGames = returnedGames.Where(s => s.Publisher.CompanyID == pID).ToList();
                }

                if (game_atributes != null)
                {
                    // Each posted value may itself hold several comma-separated attributes, so
                    // "Coop,Czech" becomes two filters. Every recognised attribute narrows the
                    // list further, so a game must meet all of them.
                    foreach (string atribute in game_atributes.SelectMany(a => a.Split(',')))
                    {

                        // Every attribute, even an unrecognised one that filters nothing, is
                        // passed back to the view so its checkboxes stay selected.
                        game_atributes_list.Add(atribute);
                        switch (atribute)
                        {
                            case "Singleplayer":
                                returnedGames = returnedGames.Where(a => a.Singleplayer).ToList();
                                break;
                            case "Multiplayer":
                                returnedGames = returnedGames.Where(a => a.Multiplayer).ToList();
                                break;
                            case "Coop":
                                returnedGames = returnedGames.Where(a => a.Coop).ToList();
                                break;
                            case "Czech":
                                returnedGames = returnedGames.Where(a => a.CzechLocalization).ToList();
                                break;
                            case "1st personovka":
                                // First() needs a tag with exactly this name to exist and throws
                                // InvalidOperationException otherwise; the tag cases below follow
                                // the same pattern.
                                int gt_1stPerson_ID = db.GameTags.Where(i => i.Name.Equals("1st personovka")).First().GameTagID;
                                returnedGames = returnedGames.Where(a => a.GameTags.Any(t => t.GameTagID == gt_1stPerson_ID)).ToList();
                                break;
                            case "3rd personovka":
                                int gt_3rdPerson_ID = db.GameTags.Where(i => i.Name.Equals("3rd personovka")).First().GameTagID;
                                returnedGames = returnedGames.Where(a => a.GameTags.Any(t => t.GameTagID == gt_3rdPerson_ID)).ToList();
                                break;
                            case "Otevřený svět":
                                int gt_OpenWorld_ID = db.GameTags.Where(i => i.Name.Equals("Otevřený svět")).First().GameTagID;
                                returnedGames = returnedGames.Where(a => a.GameTags.Any(t => t.GameTagID == gt_OpenWorld_ID)).ToList();
                                break;
                            case "MMO":
                                int gt_MMO_ID = db.GameTags.Where(i => i.Name.Equals("MMO")).First().GameTagID;
                                returnedGames = returnedGames.Where(a => a.GameTags.Any(t => t.GameTagID == gt_MMO_ID)).ToList();
                                break;
                            case "Kinect":
                                int gt_Kinect_ID = db.GameTags.Where(i => i.Name.Equals("Kinect")).First().GameTagID;
                                returnedGames = returnedGames.Where(a => a.GameTags.Any(t => t.GameTagID == gt_Kinect_ID)).ToList();
                                break;
                            case "PS Move":
                                int gt_PSMove_ID = db.GameTags.Where(i => i.Name.Equals("PS Move")).First().GameTagID;
                                returnedGames = returnedGames.Where(a => a.GameTags.Any(t => t.GameTagID == gt_PSMove_ID)).ToList();
                                break;
                            case "Stereoskopické 3D":
                                int gt_3D_ID = db.GameTags.Where(i => i.Name.Equals("Stereoskopické 3D")).First().GameTagID;
                                returnedGames = returnedGames.Where(a => a.GameTags.Any(t => t.GameTagID == gt_3D_ID)).ToList();
                                break;
                            case "NotDLC":
                                // Keeps only games that are not a DLC of another game.
                                returnedGames = returnedGames.Where(a => a.DLCOfGame == null).ToList();
                                break;
                            default:
                                break;
                        }
                    }
                }

                ViewBag.game_atributes_list = game_atributes_list;

                // An empty Sort falls to newest created first. Any value that matches none of the
                // named options, "Čas vydání" included, ends in the final else and sorts by
                // DatePublishing descending.
                if (string.IsNullOrEmpty(Sort) || Sort.Equals("Nejnovější"))
                    returnedGames = returnedGames.OrderByDescending(a => a.DateCreated).ToList();
                else if (Sort.Equals("Nejstarší"))
                    returnedGames = returnedGames.OrderBy(a => a.DateCreated).ToList();
                else if (Sort.Equals("Nejlepší"))
                    returnedGames = returnedGames.OrderByDescending(a => a.TotalRating).ToList();
                else if (Sort.Equals("Nejhorší"))
                    returnedGames = returnedGames.OrderBy(a => a.TotalRating).ToList();
                else if (Sort.Equals("A -> Z"))
                    returnedGames = returnedGames.OrderBy(a => a.Name).ToList();
                else if (Sort.Equals("Z -> A"))
                    returnedGames = returnedGames.OrderByDescending(a => a.Name).ToList();
                else
                    returnedGames = returnedGames.OrderByDescending(a => a.DatePublishing).ToList();
            }
            else
            {
                returnedGames = returnedGames.OrderByDescending(a => a.DateCreated).ToList();
            }

            // Counted after filtering and before paging, so the page count covers all matches and
            // not only the current page.
            returnedItemsCount = returnedGames.Count();
            // Page 1 skips 0 and takes 20; page 3 skips 40 and takes games 41 to 60. A page beyond
            // the end yields an empty list.
            returnedGames = returnedGames.Skip((page - 1) * ITEMS_PER_PAGE).Take(ITEMS_PER_PAGE).ToList();

            ViewBag.ShowMore = showMore;
            ViewBag.Page = page;
            ViewBag.TotalPages = TotalPageCounter.getTotalPages(returnedItemsCount, ITEMS_PER_PAGE);

            return View(returnedGames);
        }

        //
        // GET: /Games/Game
        public ActionResult Game(string section, int id = 0, int page = 1)
        {
            // A missing or zero id finds nothing and returns 404.
            Game game = db.Games.Find(id);
            if (game == null)
            {
                return HttpNotFound();
            }

            if (string.IsNullOrWhiteSpace(section))
            {
                    // Without a section the request goes back to this action with the section the
                    // game itself picks, so the visit is counted only once, on that second
                    // request.
                    return RedirectToAction("Game", new { section = game.getFirstSection(), id = id });
            }

            ViewBag.Section = section;
            ViewBag.Page = page;

            // Runs after the redirect check, so only requests that render the page record a Visit.
            AddVisit(id);
            return View(game);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult RateGame(string comment, int rate = -1, int id = 0)
        {
            // hodnocení mimo 1-5 se nebere (-1 = nehodnoceno), komentář ano
            if (rate < 1 || rate > 5) rate = -1;

            // Anonymous requests find no user and are sent back to the game page without any
            // change.
            var loggedUser = manager.FindById(User.Identity.GetUserId());

            if (loggedUser == null)
            {
                return RedirectToAction("Game", new { id = id });
            }

            Game game = db.Games.Find(id);
            if (game == null)
            {
                return HttpNotFound();
            }

            // Looks up this user's existing rating for the game so a second submission updates
            // that row instead of adding one.
            Rating rating = game.Ratings.Where(a => a.User.Id.Equals(loggedUser.Id)).FirstOrDefault();

            if (rating == null)
            {
                // A new rating may carry only a comment (Rate -1), only a score (null Commentary),
                // or both; whitespace-only comments are stored as null.
                rating = new Rating()
                {
                    GameID = game.GameID,
                    UserID = loggedUser.Id,
                    Rate = rate,
                    Commentary = string.IsNullOrWhiteSpace(comment) ? null : comment,
                };
                db.Ratings.Add(rating);
                db.SaveChanges();
                UpdateTotalRating(id);
            }
            else
            {
                // Only the parts that were supplied overwrite the old rating, and Date moves only
                // when something changed, so a score-only post keeps the earlier comment.
                if (!string.IsNullOrWhiteSpace(comment))
                {
                    rating.Commentary = comment;
                    rating.Date = DateTime.Now;
                }
                if (rate != -1)
                {
                    rating.Rate = rate;
                    rating.Date = DateTime.Now;
                }
                db.Entry(rating).State = EntityState.Modified;
                db.SaveChanges();
                // Recalculated even when only the comment changed; the result is then the same as
                // before.
                UpdateTotalRating(id);
            }
            return RedirectToAction("Game", new { id = id });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteComment(int id = 0)
        {
            var loggedUser = manager.FindById(User.Identity.GetUserId());

            if (loggedUser == null)
            {
                return RedirectToAction("Game", new { id = id });
            }

            Game game = db.Games.Find(id);
            if (game == null)
            {
                return HttpNotFound();
            }

            // Works only on the signed-in user's own rating, so one user cannot clear another
            // user's comment through this action.
            Rating rating = game.Ratings.Where(a => a.User.Id.Equals(loggedUser.Id)).FirstOrDefault();

            if (rating == null)
            {
                return HttpNotFound();
            }

            // Clears just the comment and keeps the score, so TotalRating needs no recalculation
            // here.
            rating.Commentary = null;
            db.Entry(rating).State = EntityState.Modified;
            db.SaveChanges();

            return RedirectToAction("Game", new { id = id });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteRate(int id = 0)
        {
            var loggedUser = manager.FindById(User.Identity.GetUserId());

            if (loggedUser == null)
            {
                return RedirectToAction("Game", new { id = id });
            }

            Game game = db.Games.Find(id);
            if (game == null)
            {
                return HttpNotFound();
            }

            Rating rating = game.Ratings.Where(a => a.User.Id.Equals(loggedUser.Id)).FirstOrDefault();

            if (rating == null)
            {
                return HttpNotFound();
            }

            // Marks the score as absent but keeps any comment; the recalculation below then leaves
            // this rating out of the average.
            rating.Rate = -1;
            db.Entry(rating).State = EntityState.Modified;
            db.SaveChanges();
            UpdateTotalRating(id);
            return RedirectToAction("Game", new { id = id });
        }

        //
        // GET: /Games/Game_Articles
        public ActionResult Game_Articles(int id = 0, int page = 1)
        {
            ViewBag.Section = "Články";
            Game game = db.Games.Find(id);
            if (game == null)
            {
                return HttpNotFound();
            }

            // Only articles whose publish date has passed are shown; articles that are unpublished
            // or scheduled for later are neither listed nor counted.
            List<Article> returnedItems = game.Articles.Where(i => i.Date_Published != null && i.Date_Published < DateTime.Now).ToList();
            var totalItems = returnedItems.Count;
            // Skip(page - 1) matches the paging formula only because articleItemsPerPage is 1, so
            // page 3 shows the third newest article.
            returnedItems = returnedItems.OrderByDescending(a => a.Date_Published.Value).Skip(page - 1).Take(articleItemsPerPage).ToList();

            ViewBag.Page = page;
            ViewBag.TotalPages = TotalPageCounter.getTotalPages(totalItems, articleItemsPerPage);
            ViewBag.GameID = id;


            return PartialView(returnedItems);
        }

        //
        // GET: /Games/Game_Screenshots
        public ActionResult Game_Screenshots(int id = 0, int page = 1)
        {
            ViewBag.Section = "Screeny";
            Game game = db.Games.Find(id);
            if (game == null)
            {
                return HttpNotFound();
            }

            // Newest first, six per page: page 2 holds screenshots 7 to 12.
            List<Screenshot> returnedItems = game.Screenshots.OrderByDescending(a => a.Date).Skip((page - 1) * screenshotItemsPerPage).Take(screenshotItemsPerPage).ToList();

            ViewBag.Page = page;
            var totalItems = game.Screenshots.Count();
            ViewBag.TotalPages = TotalPageCounter.getTotalPages(totalItems, screenshotItemsPerPage);
            ViewBag.GameID = id;

            return PartialView(returnedItems);
        }

        //
        // GET: /Games/Game_Videos
        public ActionResult Game_Videos(int id = 0, int page = 1)
        {
            ViewBag.Section = "Videa";
            Game game = db.Games.Find(id);
            if (game == null)
            {
                return HttpNotFound();
            }

            // Two videos per page, so page 3 shows videos 5 and 6 in newest-first order.
            List<Video> returnedItems = game.Videos.OrderByDescending(a => a.Date).Skip((page - 1) * videoItemsPerPage).Take(videoItemsPerPage).ToList();

            ViewBag.Page = page;
            var totalItems = game.Videos.Count();
            ViewBag.TotalPages = TotalPageCounter.getTotalPages(totalItems, videoItemsPerPage);
            ViewBag.GameID = id;

            return PartialView(returnedItems);
        }

        //
        // GET: /Games/Game_Interestings
        public ActionResult Game_Interestings(int id = 0, int page = 1)
        {
            ViewBag.Section = "Zajímavosti";
            Game game = db.Games.Find(id);
            if (game == null)
            {
                return HttpNotFound();
            }

            // Same newest-first paging as screenshots, with twenty items per page.
            List<Interesting> returnedItems = game.Interestings.OrderByDescending(a => a.Date).Skip((page - 1) * interestingItemsPerPage).Take(interestingItemsPerPage).ToList();

            ViewBag.Page = page;
            var totalItems = game.Interestings.Count();
            ViewBag.TotalPages = TotalPageCounter.getTotalPages(totalItems, interestingItemsPerPage);
            ViewBag.GameID = id;

            return PartialView(returnedItems);
        }

        //
        // GET: /Games/Game_Commentaries
        public ActionResult Game_Commentaries(int id = 0, int page = 1)
        {
            ViewBag.Section = "Komentáře";
            Game game = db.Games.Find(id);

            if (game == null)
            {
                return HttpNotFound();
            }

            ApplicationUser loggedUser = manager.FindById(User.Identity.GetUserId());

            // Stays null for anonymous visitors, so nothing below sets ViewBag.Comment for them.
            Rating myComment = null;
            if (loggedUser != null)
                myComment = game.Ratings.Where(a => a.User.Id.Equals(loggedUser.Id)).FirstOrDefault();

            // Ratings with only a score are left out, so this section lists written comments only.
            List<Rating> returnedItems = game.Ratings.Where(c => c.Commentary != null && c.Commentary != "").ToList();
            
            // Counted before the reordering below, which only changes the order of the same list.
            int totalItems = returnedItems.Count();

            if (loggedUser == null)//not logged
            {
                // Anonymous visitors see the comments with the most thumbs-up first.
                returnedItems = returnedItems.OrderByDescending(a => a.ThumbsUpers.Count).ToList();
            }
            else
            {
                // Signed-in users see comments from people they follow first, newest first, and
                // then everyone else sorted by thumbs-up count.
                List<Rating> followingRatings = returnedItems.Where(a => loggedUser.Following.Any(b => b.Id.Equals(a.User.Id))).OrderByDescending(a => a.Date).ToList();
                List<Rating> otherRatings = returnedItems.Where(a => !loggedUser.Following.Any(b => b.Id.Equals(a.User.Id))).OrderByDescending(a => a.ThumbsUpers.Count).ToList();

                // The user's own comment is taken out of the others group and put at the very top,
                // so it appears once, on page 1.
                if (myComment != null && myComment.Commentary != null)
                    otherRatings.Remove(myComment);

                returnedItems = new List<Rating>();

                if (myComment != null && myComment.Commentary != null)
                    returnedItems.Add(myComment);

                returnedItems.AddRange(followingRatings);
                returnedItems.AddRange(otherRatings);
            }

            returnedItems = returnedItems.Skip((page - 1) * commentsItemsPerPage).Take(commentsItemsPerPage).ToList();

            if (myComment != null)
            {
            // The user's own comment is handed to the view even when it is not on the requested
            // page.
            ViewBag.Comment = myComment.Commentary;
            }

            ViewBag.Page = page;
            ViewBag.TotalPages = TotalPageCounter.getTotalPages(totalItems, commentsItemsPerPage);
            ViewBag.GameIsPublished = game.isPublished();
            ViewBag.GameID = id;
            return PartialView(returnedItems);
        }

        //
        // GET: /Games/Game_Rates
        public ActionResult Game_Rates(int id = 0)
        {
            Game game = db.Games.Find(id);

            if (game == null)
            {
                return HttpNotFound();
            }

            ApplicationUser loggedUser = manager.FindById(User.Identity.GetUserId());

            // Ratings without a score (Rate -1) are left out.
            List<Rating> returnedItems = game.Ratings.Where(c => c.Rate != -1).ToList();

            // Counted before the following filter below, so it can be larger than the number of
            // ratings the view receives.
            ViewBag.totalItems = returnedItems.Count();

            if (loggedUser == null)//not logged
            {
                returnedItems = returnedItems.OrderByDescending(a => a.ThumbsUpers.Count).ToList();
            }
            else
            {
                // For a signed-in user only ratings from followed users remain, newest first; the
                // rest are dropped, not ranked lower.
                returnedItems = returnedItems.Where(a => loggedUser.Following.Any(b => b.Id.Equals(a.User.Id))).OrderByDescending(a => a.Date).ToList();
            }

            // There is no page parameter: the section shows at most the first twelve ratings.
            returnedItems = returnedItems.Take(ratesItemsPerPage).ToList();
            return PartialView(returnedItems);
        }

        /// <summary>
        /// Stores the average score on a 0 to 100 scale, or -1 when no rating has a score.
        /// </summary>
        private void UpdateTotalRating(int id)
        {
            Game game = db.Games.Find(id);

            long total = 0;
            int noOfRatings = 0;
            foreach (Rating r in game.Ratings.Where(a => a.Rate != -1).ToList())
            {
                // Scores of 1 to 5 become 20 to 100. For scores 4, 5 and 5 the total is 80 + 100 +
                // 100 = 280.
                total += r.Rate * 20;
                noOfRatings++;
            }

            if (noOfRatings == 0)
            {
                game.TotalRating = -1;
            }
            else
            {
                // Integer division truncates: 280 / 3 gives 93, while scores 4 and 5 give 180 / 2
                // = 90.
                game.TotalRating = total / noOfRatings;
            }

            db.Entry(game).State = EntityState.Modified;
            db.SaveChanges();
        }

        private void AddVisit(int id)
        {
            // Finding the game again costs no query when the calling action has already loaded it
            // through the same context.
            Game game = db.Games.Find(id);
            if (game != null)
            {
                // Adds one Visit row per rendered game page; the Visit is created with default
                // values only.
                game.Visits.Add(new Visit());
                db.Entry(game).State = EntityState.Modified;
                db.SaveChanges();
            }

        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult AddThumbuperToRating(int id)
        {
            var aRating = db.Ratings.Find(id);
            // The user is loaded through db, not manager, so the entity added to ThumbsUpers is
            // tracked by the same context as the rating.
            var currentUser = db.Users.Find(User.Identity.GetUserId());

            // A rating with no comment cannot be thumbed up, and a user who already thumbed it up
            // gets 404, so each user counts at most once per rating.
            if (aRating == null || string.IsNullOrWhiteSpace(aRating.Commentary) || currentUser == null || aRating.ThumbsUpers.Contains(currentUser))
                return HttpNotFound();

            aRating.ThumbsUpers.Add(currentUser);
            db.Entry(aRating).State = EntityState.Modified;
            db.SaveChanges();

            // Returns the action's own view rather than redirecting back to the game page.
            return View();
        }

        protected override void Dispose(bool disposing)
        {
            // Only db is released here; the UserManager's context is left as it is.
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }
    }
}

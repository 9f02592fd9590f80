/*
 * Serves published articles as web pages: one page per article and paged lists of all articles,
 * reviews only, one author's or one tag's. Each list action keeps articles whose Date_Published is
 * set and already past, loads them into memory and counts them. It sets ViewBag.Page and
 * ViewBag.TotalPages through TotalPageCounter, then orders newest first and takes one page.
 * Articles and tags come from db, and users from manager.
 */
using ZenmeTix.Models;
using ZenmeTix.Utilities;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using System.Linq;
using System.Web.Mvc;

namespace ZenmeTix.Controllers
{
    public class ArticlesController : Controller
    {
        // GET: Articles
        private ApplicationDbContext db = new ApplicationDbContext();
        /// <summary>
        /// Builds its own ApplicationDbContext, separate from the one in db.
        /// </summary>
        private UserManager<ApplicationUser> manager = new UserManager<ApplicationUser>(new UserStore<ApplicationUser>(new ApplicationDbContext()));
        /// <summary>
        /// Page size shared by every paged list action.
        /// </summary>
        private const int ITEMS_PER_PAGE = 3;
        public ActionResult Index(int page = 1)
        {
            // ToList runs the query here, so the count and paging below work on the in-memory
            // list.
            var articles = db.Articles.Where(i => i.Date_Published != null && i.Date_Published < System.DateTime.Now).ToList();
            ViewBag.Page = page;
            var totalItems = articles.Count();
            ViewBag.TotalPages = TotalPageCounter.getTotalPages(totalItems, ITEMS_PER_PAGE);
            // For example, page 2 skips 3 and takes 3, giving the 4th to 6th newest. A page past
            // the end yields an empty list.
            articles = articles.OrderByDescending(a => a.Date_Published).Skip((page - 1) * ITEMS_PER_PAGE).Take(ITEMS_PER_PAGE).ToList();
            return View(articles);
        }

        public ActionResult Article(int id = 0)
        {
            Article article = db.Articles.Find(id);
            if (article == null)
                return HttpNotFound();
            return View(article);
        }

        public ActionResult Reviews(int page = 1)
        {
            // Same as Index, but only articles with ReviewOfGame set are kept.
            var articles = db.Articles.Where(i => i.Date_Published != null && i.Date_Published < System.DateTime.Now && i.ReviewOfGame != null).ToList();
            ViewBag.Page = page;
            var totalItems = articles.Count();
            ViewBag.TotalPages = TotalPageCounter.getTotalPages(totalItems, ITEMS_PER_PAGE);
            articles = articles.OrderByDescending(a => a.Date_Published).Skip((page - 1) * ITEMS_PER_PAGE).Take(ITEMS_PER_PAGE).ToList();
            return View(articles);
        }

        public ActionResult Author(string id, int page = 1)
        {
            // An unknown user id returns 404.
            var user = manager.FindById(id);
            if (user == null)
                return HttpNotFound();
            ViewBag.AutorName = user.RealName;
            var articles = user.Articles.Where(i => (i.Date_Published != null && i.Date_Published < System.DateTime.Now)).ToList();
            // An author with no published articles also gets 404, while an empty tag still renders
            // an empty page.
            if (articles.Count == 0)
                return HttpNotFound();
            ViewBag.Page = page;
            var totalItems = articles.Count();
            ViewBag.TotalPages = TotalPageCounter.getTotalPages(totalItems, ITEMS_PER_PAGE);
            articles = articles.OrderByDescending(a => a.Date_Published).Skip((page - 1) * ITEMS_PER_PAGE).Take(ITEMS_PER_PAGE).ToList();
            return View(articles);
        }

        public ActionResult Tag(int page = 1, int id = 0)
        {
            var tag = db.ArticleTags.Find(id);
            if (tag == null)
                return HttpNotFound();
            ViewBag.TagName = tag.Name;
            var articles = tag.Articles.Where(i => i.Date_Published != null && i.Date_Published < System.DateTime.Now).ToList();
            ViewBag.Page = page;
            var totalItems = articles.Count();
            ViewBag.TotalPages = TotalPageCounter.getTotalPages(totalItems, ITEMS_PER_PAGE);
            articles = articles.OrderByDescending(a => a.Date_Published).Skip((page - 1) * ITEMS_PER_PAGE).Take(ITEMS_PER_PAGE).ToList();
            return View(articles);
        }

        /// <summary>
        /// Only db is disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }
    }
}

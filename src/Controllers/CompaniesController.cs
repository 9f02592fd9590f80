/*
 * Serves a paged list of companies, optionally filtered to those with developed or published games
 * and sorted by name, plus a detail page for one company found by key. Index loads every company
 * into memory, filters and sorts that list, records the choices and page count in ViewBag for the
 * view, then slices out one page. The controller owns one database context, which Dispose
 * releases.
 */
using ZenmeTix.Models;
using ZenmeTix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZenmeTix.Controllers
{
    public class CompaniesController : Controller
    {
        private ApplicationDbContext db = new ApplicationDbContext();
        private const int ITEMS_PER_PAGE = 12;

        // GET: Companies
        public ActionResult Index(int? sort, int? category, int page = 1)
        {
            List<Company> result = db.Companies.ToList();

            // -1 tells the view no choice was made; a category other than 1 or 2 is recorded but
            // leaves the list unfiltered.
            ViewBag.Selected_Category = -1;
            ViewBag.Selected_Sort = -1;

            if (category.HasValue)
            {
                ViewBag.Selected_Category = category.Value;
                switch (category.Value)
                {
                    case 1:
                        result = result.Where(p => p.GamesDeveloped.Count > 0).ToList();
                        break;
                    case 2:
                        result = result.Where(p => p.GamesPublished.Count > 0).ToList();
                        break;
                }
            }

            if (sort.HasValue)
            {
                ViewBag.Selected_Sort = sort.Value;
                switch (sort.Value)
                {
                    // Every sort value except 2, including 1, sorts ascending by name.
                    default:
                        result = result.OrderBy(p => p.Name).ToList();
                        break;
                    case 2:
                        result = result.OrderByDescending(p => p.Name).ToList();
                        break;
                }
            }

            ViewBag.Page = page;
            var count = result.Count();
            ViewBag.TotalPages = TotalPageCounter.getTotalPages(count, ITEMS_PER_PAGE);

            // Pages are numbered from one, Skip counts from zero
            result = result.Skip((page-1) * ITEMS_PER_PAGE).Take(ITEMS_PER_PAGE).ToList();

            return View(result);
        }

        // GET: Companies/Company/5
        public ActionResult Company(int id = 0)
        {
            // Find returns null for an unknown key, including the default 0, so that case yields a
            // 404.
            Company company = db.Companies.Find(id);
            if (company == null)
            {
                return HttpNotFound();
            }
            return View(company);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                db.Dispose();
            base.Dispose(disposing);
        }
    }
}

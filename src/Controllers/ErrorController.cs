/*
 * Renders error views, setting the matching HTTP status for not-found, server-error and
 * access-denied pages, while Index leaves the status as it is.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace ZenmeTix.Controllers
{
    public class ErrorController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult NotFound()
        {
            Response.StatusCode = 404;
            // Asks IIS not to replace this view with its own error page for the status.
            Response.TrySkipIisCustomErrors = true;
            return View();
        }

        public ActionResult InternalError()
        {
            Response.StatusCode = 500;
            Response.TrySkipIisCustomErrors = true;
            return View();
        }

        public ActionResult AccessDenied()
        {
            Response.StatusCode = 403;
            return View();
        }
    }
}

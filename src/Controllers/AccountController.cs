/*
 * Signs users in, registers them and signs them out through ASP.NET Identity, keeping the session
 * in a forms authentication cookie that holds the user's ID as its name. On each request,
 * Global.asax looks up that ID to rebuild an identity with roles. Every POST action checks the
 * antiforgery token. A successful POST redirects, to a local returnUrl or to the games list, and a
 * failed one shows its form again with the model errors.
 */
using System.Linq;
using System.Web.Mvc;
using System.Web.Security;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using ZenmeTix.Models;

namespace ZenmeTix.Controllers
{
    public class AccountController : Controller
    {
        /// <summary>
        /// Each controller instance creates this manager with its own database context.
        /// </summary>
        private UserManager<ApplicationUser> manager = new UserManager<ApplicationUser>(new UserStore<ApplicationUser>(new ApplicationDbContext()));

        //
        // GET: /Account/Login
        public ActionResult Login(string returnUrl)
        {
            ViewBag.ReturnUrl = returnUrl;
            return View();
        }

        //
        // POST: /Account/Login
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Login(LoginViewModel model, string returnUrl)
        {
            if (ModelState.IsValid)
            {
                var user = manager.Find(model.UserName, model.Password);
                if (user != null)
                {
                    // The cookie is not persistent. If returnUrl is null, empty or points
                    // off-site, IsLocalUrl is false and the user lands on the games list.
                    FormsAuthentication.SetAuthCookie(user.Id, false);
                    if (Url.IsLocalUrl(returnUrl))
                        return Redirect(returnUrl);
                    return RedirectToAction("Index", "Games");
                }
                // The empty key makes this an error for the whole form rather than for one field.
                ModelState.AddModelError("", "Neplatné jméno nebo heslo.");
            }

            ViewBag.ReturnUrl = returnUrl;
            return View(model);
        }

        //
        // GET: /Account/Register
        public ActionResult Register()
        {
            return View();
        }

        //
        // POST: /Account/Register
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Register(RegisterViewModel model)
        {
            if (ModelState.IsValid)
            {
                var user = new ApplicationUser() { UserName = model.UserName, Email = model.Email };
                var result = manager.Create(user, model.Password);
                if (result.Succeeded)
                {
                    FormsAuthentication.SetAuthCookie(user.Id, false);
                    return RedirectToAction("Index", "Games");
                }
                foreach (var error in result.Errors)
                    ModelState.AddModelError("", error);
            }

            return View(model);
        }

        //
        // POST: /Account/LogOff
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult LogOff()
        {
            FormsAuthentication.SignOut();
            return RedirectToAction("Index", "Games");
        }
    }
}

using System.Web.Mvc;
using System.Web.Routing;

namespace Welteza.Utilities
{
    /// <summary>
    /// Autorizace podle rolí: nepřihlášeného pošle na přihlášení, přihlášeného bez role na Error/AccessDenied
    /// </summary>
    public class CustomAuthorize : AuthorizeAttribute
    {
        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            if (filterContext.HttpContext.User.Identity.IsAuthenticated)
                filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary(new { controller = "Error", action = "AccessDenied" }));
            else
                base.HandleUnauthorizedRequest(filterContext);
        }
    }
}

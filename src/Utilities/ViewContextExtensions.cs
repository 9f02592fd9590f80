/*
 * Builds one set of route values for a view from the current route data, then the request's query
 * string, then the properties of an optional object; a later source replaces an earlier value
 * under the same key.
 */
using System;
using System.Web.Mvc;
using System.Web.Routing;
using System.ComponentModel;
using System.Linq;

namespace ZenmeTix.Utilities
{
    public static class ViewContextExtensions
    {
        public static RouteValueDictionary GetCombinedRouteValues(this ViewContext viewContext, Object newRouteValues)
        {
            RouteValueDictionary rvd = new RouteValueDictionary(viewContext.RouteData.Values);
            var queryString = viewContext.RequestContext.HttpContext.Request.QueryString;
            // Null keys are skipped because a dictionary key can't be null.
            foreach (string key in queryString.AllKeys.Where(key => key != null))
            {
                // A repeated key arrives comma-joined, so ?a=1&a=2 stores "1,2".
                rvd[key] = queryString[key];
            }
            if (newRouteValues != null)
            {
                foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(newRouteValues))
                {
                    // For example, new { page = 2 } overrides any page from the route or query.
                    rvd[descriptor.Name] = descriptor.GetValue(newRouteValues);
                }
            }
            return rvd;
        }
    }
}

/*
 * Turns on extensionless page routing for the given route table at startup.
 */
using System.Web;
using System.Web.Routing;
using Microsoft.AspNet.FriendlyUrls;

namespace gallenex
{
    public static class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            // Remove .aspx extension
            var settings = new Microsoft.AspNet.FriendlyUrls.FriendlyUrlSettings();
            // With redirects off, requests that still use .aspx addresses are served as they are
            // rather than redirected.
            settings.AutoRedirectMode = Microsoft.AspNet.FriendlyUrls.RedirectMode.Off;

            routes.EnableFriendlyUrls(settings);
        }
    }
}

// Stand-in for Microsoft.AspNet.FriendlyUrls, which is not served here: a request for an
// extensionless path whose .aspx page exists (/Default) is served by that page.
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.Routing;

namespace Microsoft.AspNet.FriendlyUrls
{
    public enum RedirectMode
    {
        Off
    }

    public class FriendlyUrlSettings
    {
        /// <summary>Off: a request ending in .aspx is served as is, not redirected.</summary>
        public RedirectMode AutoRedirectMode { get; set; }
    }

    public static class RouteCollectionExtensions
    {
        public static void EnableFriendlyUrls(this RouteCollection routes, FriendlyUrlSettings settings)
        {
            routes.Add(new FriendlyUrlRoute());
        }
    }

    internal class FriendlyUrlRoute : RouteBase
    {
        public override RouteData GetRouteData(HttpContextBase httpContext)
        {
            string path = httpContext.Request.AppRelativeCurrentExecutionFilePath;
            if (path.EndsWith("/") || Path.HasExtension(path))
            {
                return null;
            }
            string page = path + ".aspx";
            if (!HostingEnvironment.VirtualPathProvider.FileExists(page))
            {
                return null;
            }
            return new RouteData(this, new PageRouteHandler(page));
        }

        public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values)
        {
            return null;
        }
    }
}

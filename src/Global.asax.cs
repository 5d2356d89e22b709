/*
 * Maps one controller/action route defaulting to Home/Index, and gives each new session the ssourl
 * setting and the schedule JSON text.
 */
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Agent
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}", new { controller = "Home", action = "Index" });
        }

        protected void Session_Start()
        {
            Session["ssourl"] = ConfigurationManager.AppSettings["ssourl"];
            // Lines are joined without separators, so line breaks are dropped.
            Session["data_schedule"] = string.Join("", File.ReadAllLines(Server.MapPath("~/App_Data/schedule.json")));
        }
    }
}

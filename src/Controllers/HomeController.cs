/*
 * Renders the Index view with no model.
 */
using System.Web.Mvc;

namespace Agent.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}

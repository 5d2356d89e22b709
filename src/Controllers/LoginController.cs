/*
 * Renders the Index view with no model.
 */
using System.Web.Mvc;

namespace Agent.Controllers
{
    public class LoginController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}

using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Web.Mvc;

namespace Agent.Controllers
{
    public class DownloadController : Controller
    {
        [HttpPost]
        public ActionResult Auto(string builddate)
        {
            try
            {
                var root = Server.MapPath("~/");
                using (var web = new WebClient())
                using (var zip = new ZipArchive(new MemoryStream(web.DownloadData(Session["ssourl"] + "/Update/" + builddate + ".zip"))))
                {
                    foreach (var entry in zip.Entries)
                    {
                        var path = Path.Combine(root, entry.FullName);
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        if (entry.Name != "")
                        {
                            entry.ExtractToFile(path, true);
                        }
                    }
                }
                return Json(new { status = "1", message = "Build " + builddate + " telah terpasang." });
            }
            catch (Exception ex)
            {
                return Json(new { status = "0", message = ex.Message });
            }
        }
    }
}

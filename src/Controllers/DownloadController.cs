/*
 * Fetches a zip package named by build date from the ssourl session value and unpacks every entry
 * over the application folder, overwriting existing files. Any failure comes back as JSON status
 * "0" with the exception text; success returns status "1".
 */
using System;
using System.Globalization;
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
                var root = Path.GetFullPath(Server.MapPath("~/"));
                // Only validates the format; a mismatch or null throws before any download.
                DateTime.ParseExact(builddate, "yyyy.M.d", CultureInfo.InvariantCulture); // a package is named by its build date alone
                using (var web = new WebClient())
                using (var zip = new ZipArchive(new MemoryStream(web.DownloadData(Session["ssourl"] + "/Update/" + builddate + ".zip"))))
                {
                    foreach (var entry in zip.Entries)
                    {
                        // GetFullPath resolves ".." segments, so the check below sees the real
                        // destination.
                        var path = Path.GetFullPath(Path.Combine(root, entry.FullName));
                        if (!path.StartsWith(root))
                        {
                            // Files extracted before this entry stay in place.
                            throw new InvalidDataException("Berkas paket di luar folder aplikasi: " + entry.FullName);
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        // Directory entries have an empty Name and only get their folder created.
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

/*
 * Base view page that finds the webpack-built script and style files for the current feature view.
 * The view's virtual path is kept in ViewData, where a layout can read it. From that path
 * FindEntryPointOrNull builds a lowercase entry name and picks the newest matching versioned file
 * in ~/dist. EntryPoint and EntryPointCss expose the results, and GetHashFile runs the same lookup
 * for a given file name.
 */
using System;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using RentaRel.Framework.Mvc.Extensions;

namespace RentaRel.Framework.Mvc.ViewPages
{
    /// <summary>
    /// Punkt wejściowy, który renderuje w widoku linki do skompilowanych (etykietowanych, nadanych nazw) (webpack) plików skryptowych i stylów danego Feature - webpack
    /// </summary>
    public abstract class EntryPointsViewPage<TModel>: Features.BaseIdentityViewPage<TModel>
    {
        public string PagePath
        {
            get { return (string)ViewData["page-virtual-path"]; }
            set { ViewData["page-virtual-path"] = value; }
        }
        public string EntryPoint
        {
            get { return FindEntryPointOrNull("js") ?? "dist/default.js"; }
        }
        public string EntryPointCss
        {
            get { return FindEntryPointOrNull("css") ?? FindEntryPointOrNull("css", "style"); }
        }

        protected override void InitializePage()
        {
            // Only the first page that is not a layout records the path; a page whose type name
            // contains LayoutMaster leaves the stored value as it is.
            if (PagePath == null && !GetType().Name.Contains("LayoutMaster"))
            {
                PagePath = VirtualPath;
            }

            base.InitializePage();
        }

        private string FindEntryPointOrNull(string extension, string suffix = null)
        {
            // Only views under ~/Features/ have entry points. Any other path yields null, and
            // EntryPoint then falls back to dist/default.js.
            if (string.IsNullOrEmpty(PagePath) || !PagePath.StartsWith("~/Features/"))
            {
                return null;
            }

            // ~/Features/dms/Views/dms/Index.cshtml
            var parts = PagePath.Substring("~/Features/".Length).Replace("Views/", string.Empty).SubstringFromEnd(-".cshtml".Length).Split('/').ToList();
            // Drops a trailing repeat: parts [dms, orders, orders] give dms-orders, while [dms,
            // dms, index] stay whole and give dms-dms-index.
            var filteredParts = parts.Count >= 3 && parts.Last() == parts[parts.Count - 2] ? parts.Take(parts.Count - 1) : parts;
            // The style fallback passes a suffix, which is appended as one more segment, for
            // example dms-orders-style.
            var entryName = string.Join("-", !string.IsNullOrEmpty(suffix) ? filteredParts.Concat(new[] { suffix }) : filteredParts).ToLower();

            var dictDist = Server.MapPath("~/dist/");
            if (Directory.Exists(dictDist))
            {
                // Matches names like dms-orders.v123v.js. When several versions exist the most
                // recently written file wins, and only its file name is returned, without the dist
                // folder.
                var filesWithDate = Directory.GetFiles(dictDist, $"{entryName}.v*v.{extension}").Select(x => new { Path = x, Date = File.GetLastWriteTime(x) }).OrderByDescending(x => x.Date);
                var file = filesWithDate.FirstOrDefault();
                return file != null ? Path.GetFileName(file.Path) ?? "" : null;
            }
            return null;
        }

        public string GetHashFile(string fullFileName)
        {
            int lastDot = fullFileName.LastIndexOf('.');
            // Splits at the last dot, so app.min.css gives entry app.min and extension css, and
            // the search is for app.min.v*v.css.
            var entryName = fullFileName.Substring(0, lastDot);
            var extension = fullFileName.Substring(lastDot+1);

            var dictDist = Server.MapPath("~/dist/");
            if (Directory.Exists(dictDist))
            {
                var filesWithDate = Directory.GetFiles(dictDist, $"{entryName}.v*v.{extension}").Select(x => new { Path = x, Date = File.GetLastWriteTime(x) }).OrderByDescending(x => x.Date);
                var file = filesWithDate.FirstOrDefault();
                return file != null ? Path.GetFileName(file.Path) : null;
            }
            return null;
        }
    }
}

// Stand-in for the company register's web site, which these machines can't reach: it serves the
// search page from companies.txt (name|CVR|status|type|address lines) in the form App.config reads.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Register
{
    /// <summary>
    /// Serves the search page on the SearchUrl's host and port until disposed.
    /// </summary>
    public sealed class RegisterSite : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        private readonly string[][] _companies = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "companies.txt"))
            .Select(line => line.Split('|'))
            .ToArray();

        public RegisterSite(string searchUrl)
        {
            _listener.Prefixes.Add(new Uri(searchUrl).GetLeftPart(UriPartial.Authority) + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context = await _listener.GetContextAsync();
                string[] parts = (context.Request.QueryString["q"] ?? "").Split(',');
                // A hidden item, which the ItemClasses rule drops.
                StringBuilder page = new StringBuilder("<html><body><div id=\"results\">\n<div class=\"result hidden\"><h2><a>Annonce</a></h2></div>\n");
                foreach (string[] c in _companies.Where(c => parts.All(part =>
                    string.Join("|", c.Take(2).Concat(c.Skip(4))).Contains(part.Trim(), StringComparison.OrdinalIgnoreCase))))
                {
                    page.AppendFormat("<div class=\"result\"><h2><a href=\"#\">{0}</a></h2><span class=\"cvr\">{1}</span>" +
                        "<span class=\"status\">{2}</span><span class=\"type\">{3}</span><p class=\"address\">{4}</p></div>\n",
                        c[0], c[1], c[2], c[3], string.Join("<br>", c.Skip(4)));
                }
                context.Response.ContentType = "text/html; charset=utf-8";
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(page.Append("</div></body></html>").ToString()));
                context.Response.Close();
            }
        }
    }
}

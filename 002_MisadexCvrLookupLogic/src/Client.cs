/*
 * Searches a configured web page by free-text address and turns its HTML result list into
 * SearchResult objects. The constructor reads the URL template, container id, class filter and
 * field XPaths from appSettings. Lookup(address, postalCode) builds a query and passes it to
 * Lookup(q), which downloads the page, filters the container's child divs by class and extracts
 * each field. Results are yielded lazily, so the request runs only when the sequence is
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using HtmlAgilityPack;
using Misadex.CvrLookup.Logic.Models;

namespace Misadex.CvrLookup.Logic
{
    public class Client
    {
        private readonly string _url;
        private readonly string _id;
        private readonly string _pathName;
        private readonly string _pathCvr;
        private readonly string _pathStatus;
        private readonly string _pathType;
        private readonly string _pathAddress;
        private readonly string _itemClasses;

        public Client()
        {
            // Each key is read once here, and Lookup(q) uses it without a null check, so all eight
            // must be configured.
            _url = ConfigurationManager.AppSettings["SearchUrl"];
            _id = ConfigurationManager.AppSettings["SearchId"];
            _itemClasses = ConfigurationManager.AppSettings["ItemClasses"];
            _pathName = ConfigurationManager.AppSettings["PathName"];
            _pathCvr = ConfigurationManager.AppSettings["PathCvr"];
            _pathStatus = ConfigurationManager.AppSettings["PathStatus"];
            _pathType = ConfigurationManager.AppSettings["PathType"];
            _pathAddress = ConfigurationManager.AppSettings["PathAddress"];
        }

        public IEnumerable<SearchResult> Lookup(string address, string postalCode)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                throw new ArgumentException("Address cannot be blank");
            }

            // With address "Main St 1" and postal code "1000" the query becomes "Main St 1, 1000".
            // This overload is not an iterator, so the blank-address check throws at call time.
            string q = string.IsNullOrWhiteSpace(postalCode) ? address : string.Format("{0}, {1}", address, postalCode);
            return Lookup(q);
        }

        public IEnumerable<SearchResult> Lookup(string q)
        {
            // The encoded query replaces {0} in the configured URL template.
            q = HttpUtility.UrlEncode(q);
            using (WebClient client = new WebClient())
            {
                string url = string.Format(_url, q);
                client.Encoding = Encoding.UTF8;
                string html = client.DownloadString(url);

                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(html);

                // The page must contain an element with the configured id. Only its direct
                // children are scanned, so nested items are not found.
                HtmlNodeCollection list = doc.GetElementbyId(_id).ChildNodes;
                foreach (HtmlNode node in list)
                {
                    if (node.Name != "div") continue;
                    HtmlAttribute visibility = node.Attributes["class"];
                    if (visibility == null) continue;

                    string cls = visibility.Value;
                    if (string.IsNullOrWhiteSpace(cls)) continue;
                    // Each comma-separated entry is a substring test on the whole class attribute:
                    // a plain entry must occur, and one prefixed with '!' must not. For
                    // "item,!hidden", class "item" is kept and "item hidden" is skipped.
                    string[] elements = _itemClasses.Split(',');
                    bool skip = false;
                    foreach (string element in elements)
                    {
                        if (element.StartsWith("!"))
                        {
                            if (cls.Contains(element.Substring(1)))
                            {
                                skip = true;
                            }
                        }
                        else if (!cls.Contains(element))
                        {
                            skip = true;
                        }
                    }
                    if (skip) continue;

                    // Each XPath must match at least one node within the item, and only the first
                    // match's text is used.
                    string name = node.SelectNodes(_pathName)[0].InnerText;
                    string code = node.SelectNodes(_pathCvr)[0].InnerText;
                    string status = node.SelectNodes(_pathStatus)[0].InnerText;
                    string type = node.SelectNodes(_pathType)[0].InnerText;
                    // The inner HTML is split on literal <br> tags and newlines, then trimmed, and
                    // blank lines are dropped. For example, "A 1<br>\n 1000 B" gives ["A 1", "1000
                    // B"].
                    string[] lines =
                        node.SelectNodes(_pathAddress)[0].InnerHtml.Replace("<br>", "\n")
                            .Split('\n')
                            .Select(p => p.Trim())
                            .Where(p => p.Length > 0)
                            .ToArray();

                    SearchResult result = new SearchResult
                        {
                            Name = name,
                            Code = code,
                            Type = type,
                            Status = status,
                            Address = lines
                        };

                    yield return result;
                }
            }
        }

    }
}

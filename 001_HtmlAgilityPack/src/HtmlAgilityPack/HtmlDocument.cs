using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace HtmlAgilityPack
{
    /// <summary>
    /// An HTML document, parsed into a tree of nodes under DocumentNode.
    /// </summary>
    public class HtmlDocument
    {
        // One token at a time, from where the last ended: a comment, the doctype, another
        // declaration (kept as a comment), an end tag, a start tag with its attribute text, or text.
        private static readonly Regex Token = new Regex(
            @"\G(?:<!--(?<c>.*?)-->|<!(?i:doctype)\s+(?<d>[^>]*)>|<!(?<c>[^>]*)>|</(?<e>[a-zA-Z][^\s/>]*)[^>]*>" +
            @"|<(?<t>[a-zA-Z][^\s/>]*)(?<a>(?:[^>""']|""[^""]*""|'[^']*')*)>|(?<x>[^<]+|<))",
            RegexOptions.Singleline);

        private static readonly Regex Attribute =
            new Regex(@"([^\s=/>""']+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+)))?");

        private readonly Dictionary<string, HtmlNode> _ids = new Dictionary<string, HtmlNode>();

        public HtmlNode DocumentNode { get; private set; }

        /// <summary>
        /// Makes Save write well-formed XML instead of HTML.
        /// </summary>
        public bool OptionOutputAsXml { get; set; }

        public void LoadHtml(string html)
        {
            _ids.Clear();
            DocumentNode = new HtmlNode("#document", this, null);
            HtmlNode current = DocumentNode;
            for (int i = 0; i < html.Length;)
            {
                Match m = Token.Match(html, i);
                i += m.Length;
                if (m.Groups["e"].Success)
                {
                    // An end tag closes the nearest open element of its name; a stray one is ignored.
                    string name = m.Groups["e"].Value.ToLowerInvariant();
                    for (HtmlNode open = current; open != DocumentNode; open = open.ParentNode)
                    {
                        if (open.Name == name)
                        {
                            current = open.ParentNode;
                            break;
                        }
                    }
                }
                else if (m.Groups["t"].Success)
                {
                    HtmlNode element = current.AppendChild(new HtmlNode(m.Groups["t"].Value.ToLowerInvariant(), this, null));
                    foreach (Match a in Attribute.Matches(m.Groups["a"].Value))
                    {
                        element.Attributes.Add(new HtmlAttribute(a.Groups[1].Value.ToLowerInvariant(),
                            a.Groups[2].Value + a.Groups[3].Value + a.Groups[4].Value));
                    }
                    if (element.Attributes["id"] != null)
                    {
                        _ids.TryAdd(element.Attributes["id"].Value, element);
                    }
                    if (element.Name == "script" || element.Name == "style")
                    {
                        // Their content is text up to their own end tag, whatever it holds.
                        int end = html.IndexOf("</" + element.Name, i, StringComparison.OrdinalIgnoreCase);
                        end = end < 0 ? html.Length : end;
                        element.AppendChild(new HtmlNode("#text", this, html.Substring(i, end - i)));
                        i = end;
                    }
                    if (!element.IsVoid && !m.Groups["a"].Value.EndsWith("/"))
                    {
                        current = element;
                    }
                }
                else
                {
                    // Only one of the three groups matched; the others give empty strings.
                    string name = m.Groups["d"].Success ? "#doctype" : m.Groups["c"].Success ? "#comment" : "#text";
                    current.AppendChild(new HtmlNode(name, this, m.Groups["d"].Value + m.Groups["c"].Value + m.Groups["x"].Value));
                }
            }
        }

        public HtmlNode GetElementbyId(string id)
        {
            return _ids.GetValueOrDefault(id);
        }

        public void Save(TextWriter writer)
        {
            DocumentNode.WriteTo(writer, OptionOutputAsXml);
        }

        /// <summary>
        /// The encoding that a meta element of the HTML declares, or null; the stream stays open.
        /// </summary>
        public Encoding DetectEncoding(Stream stream)
        {
            HtmlDocument doc = new HtmlDocument();
            // Latin-1 maps every byte to one character, so the ASCII markup reads the same in any encoding.
            doc.LoadHtml(new StreamReader(stream, Encoding.Latin1, false, -1, true).ReadToEnd());
            HtmlNode meta = doc.DocumentNode.SelectNodes("//meta[@charset or contains(@content, 'charset=')]")?[0];
            if (meta == null)
            {
                return null;
            }
            string content = meta.Attributes["content"]?.Value;
            string charset = meta.Attributes["charset"]?.Value ?? content.Substring(content.IndexOf("charset=") + 8).Split(';')[0];
            try
            {
                return Encoding.GetEncoding(charset.Trim(' ', '"', '\''));
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Xml.XPath;

namespace HtmlAgilityPack
{
    /// <summary>
    /// A node of the tree: the document ("#document"), an element, "#text", "#comment" or "#doctype".
    /// </summary>
    public class HtmlNode
    {
        private static readonly HashSet<string> VoidElements = new HashSet<string>
        {
            "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source", "track", "wbr"
        };

        internal HtmlNode(string name, HtmlDocument ownerDocument, string text)
        {
            Name = name;
            OwnerDocument = ownerDocument;
            Text = text;
        }

        public string Name { get; }

        public HtmlNodeCollection ChildNodes { get; } = new HtmlNodeCollection();

        public HtmlAttributeCollection Attributes { get; } = new HtmlAttributeCollection();

        public string InnerText => Name == "#text" ? Text : string.Concat(ChildNodes.Select(child => child.InnerText));

        public string InnerHtml
        {
            get
            {
                StringWriter writer = new StringWriter();
                foreach (HtmlNode child in ChildNodes)
                {
                    child.WriteTo(writer, false);
                }
                return writer.ToString();
            }
        }

        internal HtmlNode ParentNode { get; private set; }

        internal HtmlDocument OwnerDocument { get; }

        // The content of a text, comment or doctype node; null for the document and elements.
        internal string Text { get; }

        internal bool IsVoid => VoidElements.Contains(Name);

        /// <summary>
        /// The nodes that the XPath selects with this node as its context, or null when none.
        /// </summary>
        public HtmlNodeCollection SelectNodes(string xpath)
        {
            HtmlNodeCollection nodes = new HtmlNodeCollection();
            XPathNodeIterator iterator = new HtmlNodeNavigator(OwnerDocument, this).Select(xpath);
            while (iterator.MoveNext())
            {
                nodes.Add(((HtmlNodeNavigator)iterator.Current).CurrentNode);
            }
            return nodes.Count == 0 ? null : nodes;
        }

        internal HtmlNode AppendChild(HtmlNode child)
        {
            child.ParentNode = this;
            ChildNodes.Add(child);
            return child;
        }

        internal void WriteTo(TextWriter writer, bool xml)
        {
            switch (Name)
            {
                case "#text":
                    writer.Write(xml ? Escape(Text) : Text);
                    return;
                case "#comment":
                    writer.Write("<!--" + Text + "-->");
                    return;
                case "#doctype":
                    // XML takes the root name alone: no HTML public id, and no DTD to fetch.
                    writer.Write("<!DOCTYPE " + (xml ? Text.Split()[0] : Text) + ">");
                    return;
                case "#document":
                    break;
                default:
                    writer.Write("<" + Name);
                    foreach (HtmlAttribute attribute in Attributes)
                    {
                        string value = xml ? Escape(attribute.Value) : attribute.Value;
                        char quote = value.Contains('"') ? '\'' : '"';
                        writer.Write(" " + attribute.Name + "=" + quote + value + quote);
                    }
                    writer.Write(IsVoid && xml ? " />" : ">");
                    if (IsVoid)
                    {
                        return;
                    }
                    break;
            }
            foreach (HtmlNode child in ChildNodes)
            {
                child.WriteTo(writer, xml);
            }
            if (Name != "#document")
            {
                writer.Write("</" + Name + ">");
            }
        }

        // Decoding first keeps entities already written, such as &amp;, and escapes a bare & or <.
        private static string Escape(string html)
        {
            return SecurityElement.Escape(WebUtility.HtmlDecode(html));
        }
    }
}

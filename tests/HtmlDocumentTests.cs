/*
 * Loads small HTML strings and checks the tree that LoadHtml builds, XPath selection over it, the
 * markup Save writes, the XML form of a page and the charset read from a meta element. Each test
 * builds its own document through Load, so no state is shared between them.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using HtmlAgilityPack;
using Xunit;

public class HtmlDocumentTests
{
    private static HtmlDocument Load(string html)
    {
        HtmlDocument doc = new HtmlDocument();
        doc.LoadHtml(html);
        return doc;
    }

    [Fact]
    public void LoadHtmlThenSelectNodes()
    {
        HtmlDocument doc = Load("<!DOCTYPE html><HTML><body><div id=list><div class='item'><h2><a href=#>Acme</a></h2>" +
            "<span class=\"cvr\">123</span><p>Street 1<br>8000 City</p></div></div></body></html>");
        // The unquoted id=list still reaches the id index, and the item is child 0 because no text
        // sits between the two tags.
        HtmlNode item = doc.GetElementbyId("list").ChildNodes[0];
        Assert.Same(item, doc.DocumentNode.SelectNodes("/html/body/div/div[@class='item']")[0]);
        Assert.Equal("Acme", item.SelectNodes("./h2/a")[0].InnerText);
        Assert.Equal("123", item.SelectNodes(".//span[@class='cvr']")[0].InnerText);
        Assert.Equal("Street 1", item.SelectNodes("p/text()")[0].InnerText);
        Assert.Null(item.SelectNodes("./h3"));
        Assert.Null(doc.GetElementbyId("none"));
        HtmlNode p = item.SelectNodes("p")[0];
        // InnerText joins the text of all descendants with nothing between them, so the br leaves
        // no break.
        Assert.Equal("Street 18000 City", p.InnerText);
        Assert.Equal("Street 1<br>8000 City", p.InnerHtml);
    }

    [Fact]
    public void LoadHtmlKeepsTheHtmlRules()
    {
        HtmlDocument doc = Load("<P A=1 b='x\"y' c=\"3\" d>x<br>y<IMG/>z</b></p><script>if (a<b) {}</p></script><!-- c --><div><i>i</div>t");
        HtmlNode p = doc.DocumentNode.ChildNodes[0];
        Assert.Equal(new[] { "a", "b", "c", "d" }, p.Attributes.Select(a => a.Name));
        Assert.Equal(new[] { "1", "x\"y", "3", "" }, p.Attributes.Select(a => a.Value));
        // The stray </b> is ignored, the </p> inside script stays text, and </div> closes the open
        // i as well, so "t" lands at the top level.
        Assert.Equal(new[] { "p", "script", "#comment", "div", "#text" }, doc.DocumentNode.ChildNodes.Select(n => n.Name));
        Assert.Equal("if (a<b) {}</p>", doc.DocumentNode.ChildNodes[1].InnerText);
        StringWriter html = new StringWriter();
        doc.Save(html);
        // The valueless d is written as d="", a value holding a double quote gets single quotes,
        // and i is closed before div.
        Assert.Equal("<p a=\"1\" b='x\"y' c=\"3\" d=\"\">x<br>y<img>z</p><script>if (a<b) {}</p></script><!-- c --><div><i>i</i></div>t", html.ToString());
        Assert.Equal(new[] { "p", "script", "div", "#text" },
            doc.DocumentNode.SelectNodes("//comment()/following-sibling::node() | //div/preceding-sibling::*").Select(n => n.Name));
    }

    [Fact]
    public void ToXDocumentGivesThePageAsXml()
    {
        HtmlDocument doc = Load("<!doctype html PUBLIC \"-//W3C//DTD HTML 4.01//EN\"><html><head><meta charset=utf-8></head><body>" +
            "<p class=intro>Fish & chips<br>&amp; peas&nbsp;</p><img src=a.png><a href='?a=1&b=\"<2\"'>x</a></body></html>");
        XDocument xml = doc.ToXDocument();
        Assert.Equal("html", xml.Root.Name.LocalName);
        XElement body = xml.Root.Element("body");
        Assert.Equal("utf-8", (string)xml.Root.Element("head").Element("meta").Attribute("charset"));
        Assert.Equal("intro", (string)body.Element("p").Attribute("class"));
        Assert.Equal("Fish & chips& peas\u00a0", body.Element("p").Value);
        Assert.Equal("a.png", (string)body.Element("img").Attribute("src"));
        Assert.Equal("?a=1&b=\"<2\"", (string)body.Element("a").Attribute("href"));
        StringWriter saved = new StringWriter();
        doc.Save(saved);
        // Save writes " />" only in XML mode, so this expects ToXDocument to leave
        // OptionOutputAsXml set.
        Assert.Contains("<br />", saved.ToString());
    }

    [Fact]
    public void DetectEncodingReadsTheMeta()
    {
        MemoryStream stream = new MemoryStream(Encoding.ASCII.GetBytes(
            "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=iso-8859-1\">"));
        // The meta has no charset attribute, so the name comes from the content text after
        // "charset=", up to any ";".
        Assert.Equal("iso-8859-1", new HtmlDocument().DetectEncoding(stream).WebName);
        Assert.True(stream.CanRead);
        // An unknown name makes Encoding.GetEncoding throw ArgumentException, which gives null.
        Assert.Null(new HtmlDocument().DetectEncoding(new MemoryStream(Encoding.ASCII.GetBytes("<meta charset=nonsense>"))));
    }
}

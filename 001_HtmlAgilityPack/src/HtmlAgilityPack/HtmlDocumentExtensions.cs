/*
 * Converts an HtmlDocument to an XDocument by saving it as XML text into a string, then parsing
 * that text.
 */
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;

namespace HtmlAgilityPack
{
    public static class HtmlDocumentExtensions
    {
        public static XDocument ToXDocument(this HtmlDocument document)
        {
            using (StringWriter writer = new StringWriter())
            {
                // This flag is set on the caller's document and never reset, so later saves also
                // produce XML.
                document.OptionOutputAsXml = true;
                document.Save(writer);

                return XDocument.Parse(writer.GetStringBuilder().ToString());
            }
        }
    }
}

using System.Collections.Generic;

namespace HtmlAgilityPack
{
    /// <summary>
    /// The nodes of a list, such as the children of a node, in document order.
    /// </summary>
    public class HtmlNodeCollection : List<HtmlNode>
    {
    }
}

using System.Runtime.CompilerServices;
using System.Xml.XPath;

namespace HtmlAgilityPack
{
    /// <summary>
    /// Represents a cursor model on the Html document.
    /// </summary>
    public sealed class HtmlNodeNavigator : XPathNavigator
    {
        /// <summary>
        /// Internal, so only code inside this assembly can create a navigator over a document.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal HtmlNodeNavigator(HtmlDocument doc, HtmlNode currentNode)
        {
        }

        /// <summary>
        /// Private, so copies can only be made from inside this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private HtmlNodeNavigator(HtmlNodeNavigator nav)
        {
        }

        /// <summary>
        /// Required override of the abstract XPathNavigator member.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sealed override void MoveToRoot()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Reset()
        {
        }
    }
}

/*
 * Adapts an HtmlDocument's node tree to the XPathNavigator cursor model so XPath queries can walk
 * it. The cursor is the current node plus an attribute index. The move methods return false and
 * leave the cursor unchanged when the target does not exist. Child and sibling moves pass through
 * MoveToNode, which skips doctype nodes and clears the attribute index. Namespaces are not
 * modelled: names have no prefix or URI, and namespace moves always fail.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;

namespace HtmlAgilityPack
{
    /// <summary>
    /// Represents a cursor model on the Html document.
    /// </summary>
    public sealed class HtmlNodeNavigator : XPathNavigator
    {
        private readonly NameTable _nametable = new NameTable();
        private readonly HtmlDocument _doc;
        private HtmlNode _currentnode;
        // The position in the current node's attributes, or -1 when on the node itself.
        private int _attindex;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal HtmlNodeNavigator(HtmlDocument doc, HtmlNode currentNode)
        {
            _doc = doc;
            // Reset sets the attribute index to -1, and then the cursor is placed on the given
            // node instead of the document root.
            Reset();
            _currentnode = currentNode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private HtmlNodeNavigator(HtmlNodeNavigator nav)
        {
            _doc = nav._doc;
            // MoveTo succeeds here because _doc was just copied from nav, so the clone starts at
            // the same position.
            MoveTo(nav);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sealed override void MoveToRoot()
        {
            Reset();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Reset()
        {
            _currentnode = _doc.DocumentNode;
            _attindex = -1;
        }

        internal HtmlNode CurrentNode => _currentnode;

        private HtmlAttribute CurrentAttribute => _attindex < 0 ? null : _currentnode.Attributes[_attindex];

        public override XmlNameTable NameTable => _nametable;

        /// <summary>
        /// A non-negative attribute index takes precedence over the node. Otherwise the node's name
        /// picks the type, so any other name reports Element.
        /// </summary>
        public override XPathNodeType NodeType => _attindex >= 0 ? XPathNodeType.Attribute
            : _currentnode.Name == "#document" ? XPathNodeType.Root
            : _currentnode.Name == "#text" ? XPathNodeType.Text
            : _currentnode.Name == "#comment" ? XPathNodeType.Comment : XPathNodeType.Element;

        /// <summary>
        /// Text, comment and root nodes have an empty local name.
        /// </summary>
        public override string LocalName => CurrentAttribute?.Name ?? (NodeType == XPathNodeType.Element ? _currentnode.Name : "");

        public override string Name => LocalName;

        public override string NamespaceURI => "";

        public override string Prefix => "";

        public override string BaseURI => "";

        /// <summary>
        /// Counts every child, including doctype nodes that the navigator skips.
        /// </summary>
        public override bool IsEmptyElement => _currentnode.ChildNodes.Count == 0;

        /// <summary>
        /// Uses the node's Text, and falls back to InnerText only when Text is null.
        /// </summary>
        public override string Value => CurrentAttribute?.Value ?? _currentnode.Text ?? _currentnode.InnerText;

        public override XPathNavigator Clone()
        {
            return new HtmlNodeNavigator(this);
        }

        public override bool MoveTo(XPathNavigator other)
        {
            // Fails for other navigator types and for navigators over a different document.
            if (!(other is HtmlNodeNavigator nav) || nav._doc != _doc)
            {
                return false;
            }
            _currentnode = nav._currentnode;
            _attindex = nav._attindex;
            return true;
        }

        public override bool IsSamePosition(XPathNavigator other)
        {
            return other is HtmlNodeNavigator nav && nav._currentnode == _currentnode && nav._attindex == _attindex;
        }

        public override bool MoveToId(string id)
        {
            return MoveToNode(_doc.GetElementbyId(id));
        }

        public override bool MoveToFirstAttribute()
        {
            // Fails while already on an attribute, so MoveToParent is needed before restarting the
            // attribute list.
            if (_attindex >= 0 || _currentnode.Attributes.Count == 0)
            {
                return false;
            }
            _attindex = 0;
            return true;
        }

        public override bool MoveToNextAttribute()
        {
            // With 3 attributes, index 2 fails because 2 + 1 >= 3, and the cursor stays on the
            // last attribute.
            if (_attindex < 0 || _attindex + 1 >= _currentnode.Attributes.Count)
            {
                return false;
            }
            _attindex++;
            return true;
        }

        public override bool MoveToFirstNamespace(XPathNamespaceScope namespaceScope)
        {
            return false;
        }

        public override bool MoveToNextNamespace(XPathNamespaceScope namespaceScope)
        {
            return false;
        }

        public override bool MoveToFirstChild()
        {
            // FirstOrDefault yields null when there are no children or every child is a doctype,
            // and MoveToNode turns that into false.
            return _attindex < 0 && MoveToNode(_currentnode.ChildNodes.FirstOrDefault(IsVisible));
        }

        public override bool MoveToNext()
        {
            return MoveToSibling(1);
        }

        public override bool MoveToPrevious()
        {
            return MoveToSibling(-1);
        }

        public override bool MoveToParent()
        {
            // From an attribute, the parent is its owning element, so only the index is cleared.
            if (_attindex >= 0)
            {
                _attindex = -1;
                return true;
            }
            return MoveToNode(_currentnode.ParentNode);
        }

        // XPath has no doctype node, so the navigator steps over it.
        private static bool IsVisible(HtmlNode node)
        {
            return node.Name != "#doctype";
        }

        private bool MoveToSibling(int step)
        {
            if (_attindex >= 0 || _currentnode.ParentNode == null)
            {
                return false;
            }
            HtmlNodeCollection siblings = _currentnode.ParentNode.ChildNodes;
            // Example: with siblings [#doctype, html], the cursor on html and a step of -1, i
            // becomes 0. That is a doctype, so i becomes -1 and the move fails.
            int i = siblings.IndexOf(_currentnode) + step;
            while (i >= 0 && i < siblings.Count && !IsVisible(siblings[i]))
            {
                i += step;
            }
            return MoveToNode(i >= 0 && i < siblings.Count ? siblings[i] : null);
        }

        private bool MoveToNode(HtmlNode node)
        {
            if (node == null)
            {
                return false;
            }
            _currentnode = node;
            _attindex = -1;
            return true;
        }
    }
}

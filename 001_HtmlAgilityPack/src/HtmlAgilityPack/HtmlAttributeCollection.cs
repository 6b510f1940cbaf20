using System.Collections.Generic;

namespace HtmlAgilityPack
{
    /// <summary>
    /// The attributes of an element, in the order they were written.
    /// </summary>
    public class HtmlAttributeCollection : List<HtmlAttribute>
    {
        /// <summary>
        /// The attribute of that lower-case name, or null.
        /// </summary>
        public HtmlAttribute this[string name] => Find(attribute => attribute.Name == name);
    }
}

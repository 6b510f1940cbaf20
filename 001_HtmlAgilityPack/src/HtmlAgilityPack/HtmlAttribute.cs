namespace HtmlAgilityPack
{
    /// <summary>
    /// An attribute of an element; an attribute written without a value has an empty one.
    /// </summary>
    public class HtmlAttribute
    {
        internal HtmlAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }
}

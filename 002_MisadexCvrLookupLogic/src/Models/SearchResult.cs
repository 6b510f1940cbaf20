/*
 * Data holder for one search hit; Address holds the trimmed, non-empty address lines.
 */
namespace Misadex.CvrLookup.Logic.Models
{
    public class SearchResult
    {
        public string Type { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string[] Address { get; set; }
        public string Status { get; set; }
    }
}

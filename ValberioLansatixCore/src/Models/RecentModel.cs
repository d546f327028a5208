/*
 * Entry for a recent item: its name, path and last-edited text.
 */
namespace Valberio.Lansatix.Core.Models
{
    public class RecentModel
    {
        public string Name { get; set; }
        public string RecentPath { get; set; }
        public string LastEdited { get; set; }
    }
}

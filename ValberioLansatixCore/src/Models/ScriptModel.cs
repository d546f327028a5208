/*
 * State of one editor script: its id, name, path, saved text, edited text, modified flag and
 * breakpoints.
 */
using Valberio.Lansatix.Core.Controls;
using System.Collections.Generic;

namespace Valberio.Lansatix.Core.Models
{
    public class ScriptModel
    {
        public int Id { get; set; } //for tab indexing
        public string Name { get; set; }
        public string Path { get; set; }
        public string Content { get; set; }
        public string ModifiedContent { get; set; }
        public bool Modified { get; set; }
        public List<CodeTextboxHost.BreakPoint> breakPoints { get; set; }
    }
}
